/*
 * Renders an echo curve chart into a Bitmap: axes, shading outside the Abgleich range, probe
 * markers, curves, distance markers with labels, and a legend. A caller sets Plattform, passes
 * sensor info through SetSensorInfo, and then feeds each EchoShot through SetData, which copies
 * the shot's items into fields and rebuilds actualRange. GetBitmap reads those fields together
 * with a flag word that chooses which parts to draw. Zoom stores a range that GetBitmap adopts on
 * every later call. The sensor's device type selects a dB axis or a volt axis, and the platform
 * string chooses between the P2 and P3 ranges, axes and curves.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Holds the last shot's curves and measurement values between SetData and GetBitmap, so the
	/// same data can be redrawn at other sizes or with other part flags without reloading it.
	/// </summary>
	public  class EchoCurveViewer
	{
		// The axes every drawing uses; the view range as SetData sets it without sensor info.
		public EchoCurveViewer()
		{
			xax = new XAxis();
			yax = new YAxis();
			yvoltax = new YVoltAxis();
			// The field initializers run before this body, so rangeStart and rangeEnd are still 0
			// here and the x span stays 0..0 until SetData reads the measuring range.
			actualRange = new ViewRange(rangeStart, rangeEnd, 0, 120);
		}

		#region Member Variables

		/// <summary>Die Fläche, auf die geschrieben werden soll.</summary>
		private System.Drawing.Size drawingArea;
		/// <summary>Die Grapharea.</summary>
		private System.Drawing.Rectangle graphArea;
		/// <summary>
		/// The four margins are applied only by the DrawingArea setter, which GetBitmap uses when
		/// the background is drawn; the top margin also positions the distance markers.
		/// </summary>
		private int marginTop = 20;
		private	int marginLeft = 35;
		private	int marginRight = 35;
		private int marginBottom = 20;
		/// <summary>Die X-Achse.</summary>
		private XAxis xax;
		/// <summary>Die Y-Achse.</summary>
		private YAxis yax;
		/// <summary>Der aktuelle Bereich des Diagrammes.</summary>
		public ViewRange actualRange;
		/// <summary>Der Bereich des Diagrammes, der nach Aufruf von Refresh angezeigt werden wird.</summary>
		private ViewRange newRange;

		/// <summary>Die Daten des Echoshots.</summary>
		private EchoShot es;
        /// <summary>Länge der Sonde.</summary>
        private double rangeEnd;
		/// <summary>
		/// Filled from shot item 15 by SetData; the drawing code in this class does not read it.
		/// </summary>
		private double raster;
		/// <summary>Die Echokurve Ek.</summary>
		private EchoKurveData echoCurveEk;
		/// <summary>Die Echokurve Rw.</summary>
		private EchoKurveData echoCurveRw;
		/// <summary>Die Echokurve Se.</summary>
		private EchoKurveData echoCurveSe;
		/// <summary>Die Echokurve Lk.</summary>
        private EchoKurveData echoCurveLk;
		/// <summary>Die Echos.</summary>
		private EchodatenType echos;
        /// <summary>Die Stoerechos.</summary>
		private EchodatenType stoerEchos;

        /// <summary>Die Plat. 3 Echokurve.</summary>
        private CurveDataP3 echoCurveP3;
        /// <summary>Die Plat. 3 Detection Kurve.</summary>
        private CurveDataP3 detectionCurveP3;
        /// <summary>Die Plat. 3 Raw Kurve.</summary>
        private CurveDataP3 rawCurveP3;
        /// <summary>Die Plat. 3 FalseSignal Kurve.</summary>
        private CurveDataP3 falseSignalCurveP3;
        /// <summary>Die Plat. 3 Echos.</summary>
        private EchosDataP3 echosP3;
        /// <summary>Die Plat. 3 EchoCurveComparisonP3 Kurve.</summary>
        private CurveDataP3 echoCurveComparisonP3;
        /// <summary>Die Plat. 3 Overfilling Detection Kurve.</summary>
        private OverfillingDetectionDataP3 overfillingDetectionDataP3;
        /// <summary>Die Plat. 3 Zusatzinformationen des EchoShots.</summary>
        private AdditionalInformationEchoCurveP3 addInfoP3;

        /// <summary>Plat. 3 Raw Kurve (Flex)</summary>
        private CurveDataP3 rawCurveP3Volt;
        /// <summary>Plat. 3 Baseline Kurve (Flex)</summary>
        private CurveDataP3 baselineCurveP3Volt;
        /// <summary>Plat. 3 Differenzbaseline Kurve (Flex)</summary>
        private CurveDataP3 differenceBaselineCurveP3Volt;
        /// <summary>Plat. 3 Detektionslinien (Flex)</summary>
        private DetectionCurveDataFlexP3 detectionCurveDataFlexP3;
        /// <summary>Plat. 3 Zusatzinformationen des EchoShots</summary>
        private AdditionalInformationEchoCurveP3Flex addInfoP3Flex;

        /// <summary>HighestAmplitude</summary>
        private double maxDb = 0;
        /// <summary>EchosVermessen im Gesamtfuelstand</summary>
        private int echosVermessen = 0;
        /// <summary>dist_Status im Gesamtfuelstand</summary>
        private int dist_Status = 1;
        /// <summary>Gesamtfuellstand</summary>
        private double distanz = 0;
		/// <summary>Der wert der dem aktuellem Messbereich entspricht.</summary>
		private double percentValue = 0;

        /// <summary>
        /// Left end of the x range; SetData takes it from es.MB_Start, and the RangeStart property
        /// can overwrite it before the next range rebuild.
        /// </summary>
        private double rangeStart = 0;

        /// <summary>
        /// Volt axis used for flex sensors; on P2 it sits beside the dB axis yax, while on P3 it is
        /// the only y axis.
        /// </summary>
        private YVoltAxis yvoltax;
		/// <summary>Spg. Offset.</summary>
        private double spgOffset = 0;
		/// <summary>Abgleich Minimum des sensors.</summary>
		private double dMin_Abgleich = 0;
		/// <summary>Abgleich Maximum des sensors.</summary>
		private double dMax_Abgleich = 0;
		/// <summary>EchosVermessen in der Trennschicht</summary>
		private int echosVermessen_2 = 0;
		/// <summary>dist_Status in der Trennschicht</summary>
		private int dist_Status_2 = 1;
        /// <summary>Trennschicht</summary>
        private double distanz_2 = 0;
        /// <summary>EchoStatusGesamtfuellstand == 3</summary>
        private bool echoOverLength = false;
		/// <summary>Trennschicht aktiv</summary>
		private bool trennschichtAktiv = false;
		/// <summary>
		/// Set only when shot item 30 holds a number other than NaN; it makes the marker label show
		/// percentValue instead of the computed percentage.
		/// </summary>
		private bool bUsePercentValue = false;
        /// <summary>
        /// The two slopes are handed to the static Curve.StoerechoSteigungAnfang/Ende before the
        /// non-flex Se curve is drawn; SetData updates them only when item 4 is present.
        /// </summary>
        private double SteigungSeAnfang;
        private double SteigungSeEnde;

		/// <summary>
		/// Unit code for the marker labels and the x axis; the values 49 and 47 get special number
		/// formats and 49 is swapped for 45 on the axis.
		/// </summary>
		private int showUnit = 45;

		// Flag für die Zeichenausgabe
		private	string sPlattform = "P2";
        private	bool bExtended = false;
        /// <summary>
        /// Recomputed from SensorInfo.DeviceTypeNo at the start of each GetBitmap call, so it
        /// always matches the sensor info in use for that drawing.
        /// </summary>
        private	bool bFlexSensor = false;
        /// <summary>
        /// GetBitmap overwrites every flag from here to bDrawEchoData from its iGraphParts argument
        /// before it draws, so these initial values never affect a picture.
        /// </summary>
        private bool bDrawBackground = true;
        private bool bDrawGraph = true;
	    private bool bDrawXAxie = true;
	    private bool bDrawYAxie = true;
	    private bool bDrawY2Axie = true;
	    private bool bDrawGrid = true;
        private bool bDrawDistance = false;
        private bool bDrawCurveEk = true;
        private bool bDrawCurveRw = true;
        private bool bDrawCurveSe = true;
	    private bool bDrawCurveLk = false;
	    private bool bHoldCurve = false;
        private bool bDrawEchoCurveP3 = true;
        private bool bDrawDetectionCurveP3 = false;
        private bool bDrawRawCurveP3 = false;
        private bool bDrawFalseSignalCurveP3 = false;
        private bool bDrawEchoCurveComparisonP3 = false;
        private bool bDrawOverfillDetectionDataP3 = false;
        private bool bFillOverfillDetectionDataP3 = false;
        private bool bDrawFocusRangeP3 = false;
 
        private bool bRawCurveP3Volt = false;
        private bool bBaselineCurveP3Volt = false;
        private bool bDifferenceBaselineCurveP3Volt = false;
        private bool bDetectionCurveDataFlexP3Pos = false;
        private bool bDetectionCurveDataFlexP3Neg = false;

        /// <summary>
        /// When cleared, curves are drawn without their echo lists, except the Se curve, which
        /// always gets stoerEchos.
        /// </summary>
        private bool bDrawEchoData = true;

		// -- String Übergabe --
		/// <summary>Die Echoshot Daten.</summary>
		public EchoShot Shot;
		/// <summary>Die Sensor Info.</summary>
		public EchoSensorInfo SensorInfo;
		/// <summary>
		/// Label prefixes for the distance markers; the Trennschicht text also replaces the first
		/// marker's prefix on device type "67" flex sensors.
		/// </summary>
		private	string sDistanzString = "Distanz";
		private	string sDistanzTrennschichtString = "Distanz zur Trennschicht";
		private	string sDistanzFuellstandString = "Distanz zum Fuellstand";
        private string sDistanzProzentString = "Distanz Prozent Anzeige";

		// -- Diagram Titles Übergabe --
        private string sEchoCurve = "EchoCurve";
        /// <summary>
        /// Legend titles, shared by the P2 and P3 curves; all four default to the same text until
        /// SetCurvesName replaces them.
        /// </summary>
        private string sDetectionCurve = "EchoCurve";
		private string sStoerSignalCurve = "EchoCurve";
		private string sLogEchoCurve = "EchoCurve";
        /// <summary>
        /// Both texts stay empty unless the write-only properties set them; they are drawn
        /// vertically next to the probe-length and Stoersignalausblendung lines.
        /// </summary>
        private string sSondenLaengeText = "";
        private string sStoersignalAusblendungText = "";
		#endregion

		/// <summary>
		/// Set to true at the end of every GetBitmap call, whether or not drawing failed.
		/// </summary>
		protected bool bClear = false;

		private bool bShowCalculatedPercentValues;

		/// <summary>
		/// Used for both the main Graphics and the rotated-text bitmap in DrawVerticalText, so all
		/// text shares one rendering hint.
		/// </summary>
		private System.Drawing.Text.TextRenderingHint textRenderingHint;

		/// <summary>
		/// The four label properties are write-only; the values are read only when GetBitmap draws
		/// the distance markers.
		/// </summary>
		public string DistanzString
		{
			set { sDistanzString = value; }
		}

		public string DistanzTrennschicht
		{
			set { sDistanzTrennschichtString = value; }
		}

		public string DistanzFuellstand
		{
			set { sDistanzFuellstandString = value; }
		}

        public string DistanzProzentString
        {
            set { sDistanzProzentString = value; }
        }

		/// <summary>
		/// Sets the legend titles; each title is used for one P2 curve and for its P3 counterpart,
		/// for example sEchoCurve labels the Rw curve, the P3 echo curve and the P3 raw volt curve.
		/// </summary>
		public void SetCurvesName(string sEchoCurve, string sDetectionCurve, string sStoerSignalCurve, string sLogEchoCurve)
		{
			this.sEchoCurve = sEchoCurve;
            this.sDetectionCurve = sDetectionCurve;
			this.sStoerSignalCurve = sStoerSignalCurve;
			this.sLogEchoCurve = sLogEchoCurve;
		}

		/// <summary>
		/// Starts from the current range so the y bounds carry over; GetBitmap only picks up
		/// newRange on its next call.
		/// </summary>
		public void Zoom(double xStart, double xEnd)
		{
			this.newRange = this.actualRange;
			this.newRange.Xstart = xStart;
			this.newRange.Xend = xEnd;
		}

		/// <summary>
		/// Like the two-argument Zoom but also sets the y bounds; for non-flex sensors GetBitmap
		/// then writes the y bounds the dB axis settled on back into actualRange.
		/// </summary>
		public void Zoom(double xStart, double xEnd, double yStart, double yEnd)
		{
			this.newRange = this.actualRange;
			this.newRange.Xstart = xStart;
			this.newRange.Xend = xEnd;
			this.newRange.Ystart = yStart;
			this.newRange.Yend = yEnd;
		}

		public void Shift(double x, double y)
		{
		}

		/// <summary>
		/// Legt den Bereich für das Diagram fest.
		/// </summary>
		public System.Drawing.Size DrawingArea
		{
			set 
			{
				// Example: a 400 x 300 size gives a graph area at (35, 20) that is 330 wide and
				// 260 high with the default margins.
				this.drawingArea		= value;
				this.graphArea.X		= this.marginLeft;
				this.graphArea.Y		= this.marginTop;
				// A size smaller than the two margins together gives a negative height or width;
				// GetBitmap still draws into the area.
				this.graphArea.Height	= this.drawingArea.Height - this.marginBottom - this.marginTop;
				this.graphArea.Width	= this.drawingArea.Width - this.marginRight - this.marginLeft;
			}	
			get	{	return this.drawingArea;	}
		}

		

		/// <summary>
		/// Plattform must be set first, because the flex branch picks between a fixed volt range
		/// and the sensor's MinVolt/MaxVolt depending on whether it equals "P3".
		/// </summary>
		public void SetSensorInfo(EchoSensorInfo esi)
		{
			// A null argument installs an empty EchoSensorInfo and leaves maxDb, spgOffset and
			// actualRange as they were.
			if(esi != null)
			{
				this.SensorInfo			=	esi;
				this.maxDb				=	this.SensorInfo.MaxDb;
                // Spg_offset is a string here; the parsed value is later passed to Curve.DrawVolt
                // for non-"5" flex devices.
                this.spgOffset			=	DtmMethodsBase.DoubleParse(this.SensorInfo.Spg_offset);
				// The device type number decides the measuring type, which chooses a volt y range
				// for flex sensors and 0..maxDb for all others.
				ZalvarenSubDeviceId tmpSel  =	new ZalvarenSubDeviceId(this.SensorInfo.DeviceTypeNo);
				
                // With the platform at its default "P2", flex sensors get the fixed volt range
                // -0.8..1.6.
                if(tmpSel.MeasType==ZalvarenSubDeviceId.MeasuringTypes.flex)
					if(sPlattform != "P3")
						actualRange = new ViewRange(rangeStart, rangeEnd, -0.8, 1.6);
					else
                        actualRange = new ViewRange(rangeStart, rangeEnd, esi.MinVolt, esi.MaxVolt);
				else
                    actualRange = new ViewRange(rangeStart, rangeEnd, 0, maxDb);
			}
			else
			{
				this.SensorInfo = new EchoSensorInfo();
			}
		}

		/// <summary>
		/// Drops the curves and distance values but keeps addInfoP3, addInfoP3Flex, percentValue,
		/// bUsePercentValue, trennschichtAktiv, the slopes, the Abgleich bounds and the ranges, so
		/// GetBitmap still draws axes and background afterwards.
		/// </summary>
		public void ClearData()
		{
			this.echoCurveEk = null;
			this.echoCurveRw = null;
            this.echoCurveSe = null;
            this.echoCurveLk = null;
			this.echos = null;
			this.stoerEchos = null;
            // Status 1 on both distances keeps the markers hidden, because GetBitmap only draws a
            // marker when its status is 0.
            this.echosVermessen = 0;
            this.distanz = 0;
            this.dist_Status = 1;
            this.echosVermessen_2 = 0;
            this.distanz_2 = 0;
            this.dist_Status_2 = 1;
            this.echoOverLength = false;

            this.echoCurveP3 = null;
            this.detectionCurveP3 = null;
            this.rawCurveP3 = null;
            this.echosP3 = null;
            this.falseSignalCurveP3 = null;
            this.echoCurveComparisonP3 = null;
            this.overfillingDetectionDataP3 = null;

            this.rawCurveP3Volt = null;
            this.baselineCurveP3Volt = null;
            this.differenceBaselineCurveP3Volt = null;
            this.detectionCurveDataFlexP3 = null;

			// With es null, GetBitmap skips the date text and the Abgleich shading.
			this.es = null;
		}

		/// <summary>
		/// Daten setzen
		/// </summary>
		/// <param name="es">Datevektor</param>
		public void SetData(EchoShot es)
		{
			// es must not be null; MB_Start is read on the next line without a check.
			this.es = es;
            this.rangeStart = es.MB_Start;

			object temp;
			// Each GetItemData result is tested for null before the cast, so an absent item leaves
			// the field at its previous or reset value; a present item of the wrong type throws an
			// InvalidCastException.
			if ( (temp = es.GetItemData(8)) != null)
				this.rangeEnd = (double)temp;
			// An absent item 8 or 15 keeps the range end or raster of the previous shot.
			if ( (temp = es.GetItemData(15)) != null)
				this.raster = (double)temp;

			// All curve fields and distance values are reset before the items are read, so a curve
			// missing from this shot is not drawn from the previous one.
			this.echoCurveEk	= null;
			this.echoCurveRw	= null;
			this.echoCurveSe	= null;
			this.echoCurveLk	= null;
			this.echos			= null;
			this.stoerEchos		= null;
            this.echosVermessen = 0;
            this.distanz = 0;
            this.dist_Status = 1;
            this.echosVermessen_2 = 0;
            this.distanz_2 = 0;
            this.dist_Status_2 = 1;
            this.echoOverLength = false;

            this.echoCurveP3 = null;
            this.detectionCurveP3 = null;
            this.rawCurveP3 = null;
            this.echosP3 = null;
            this.falseSignalCurveP3 = null;
            this.echoCurveComparisonP3 = null;
            this.overfillingDetectionDataP3 = null;

            this.rawCurveP3Volt = null;
            this.baselineCurveP3Volt = null;
            this.differenceBaselineCurveP3Volt = null;
            this.detectionCurveDataFlexP3 = null;

            // Items 20 to 29 hold the P3 curves, echo list and overfill data; each is stored only
            // if present.
            if ((temp = es.GetItemData(21)) != null)
                this.echoCurveP3 = (CurveDataP3)temp; 
            if ((temp = es.GetItemData(20)) != null)
                this.detectionCurveP3 = (CurveDataP3)temp; 
            if ((temp = es.GetItemData(24)) != null)
                this.falseSignalCurveP3 = (CurveDataP3)temp; 
            if ((temp = es.GetItemData(22)) != null)
                this.rawCurveP3 = (CurveDataP3)temp; 
            if ((temp = es.GetItemData(23)) != null)
                this.echosP3 = (EchosDataP3)temp; 
            if ((temp = es.GetItemData(28)) != null)
                this.echoCurveComparisonP3 = (CurveDataP3)temp; 
            if ((temp = es.GetItemData(29)) != null)
                this.overfillingDetectionDataP3 = (OverfillingDetectionDataP3)temp; 

            // Items 32 to 35 hold the flex P3 volt curves and detection lines, drawn against the
            // volt axis.
            if ((temp = es.GetItemData(32)) != null)
                this.rawCurveP3Volt = (CurveDataP3)temp;
            if ((temp = es.GetItemData(33)) != null)
                this.baselineCurveP3Volt = (CurveDataP3)temp;
            if ((temp = es.GetItemData(34)) != null)
                this.differenceBaselineCurveP3Volt = (CurveDataP3)temp;
            if ((temp = es.GetItemData(35)) != null)
                this.detectionCurveDataFlexP3 = (DetectionCurveDataFlexP3)temp;

			// Items 0 to 14 hold the P2 curves and echo lists.
			if ( (temp = es.GetItemData(0)) != null)
				this.echoCurveEk = (EchoKurveData)temp;
			if ( (temp = es.GetItemData(2)) != null)
				this.echoCurveRw = (EchoKurveData)temp;
			// Items 3 and 14 both fill echoCurveSe; when both are present, item 14 wins because it
			// is read second.
			if ( (temp = es.GetItemData(3)) != null)
				this.echoCurveSe = (EchoKurveData)temp;
			if ( (temp = es.GetItemData(14)) != null)
				this.echoCurveSe = (EchoKurveData)temp;
			if ( (temp = es.GetItemData(12)) != null)
				this.echoCurveLk = (EchoKurveData)temp;
			if ( (temp = es.GetItemData(1)) != null)
				this.echos = (EchodatenType)temp;
			// The slopes in items 10 and 11 are read only together with the Stoerecho list in item
			// 4; without item 4 they keep the previous shot's values.
			if ( (temp = es.GetItemData(4)) != null)
			{
				this.stoerEchos = (EchodatenType)temp;
				if ( (temp = es.GetItemData(10)) != null)
                    this.SteigungSeAnfang = (double)temp;
                if ((temp = es.GetItemData(11)) != null)
                    this.SteigungSeEnde = (double)temp;
			}

			// First distance and its status, from items 5 to 7; items 27 and 36 below overwrite
			// them.
			if ( (temp = es.GetItemData(7)) != null)
				this.echosVermessen = (int)temp;
			if ( (temp = es.GetItemData(5)) != null)
				this.distanz = (double)temp;
			if ( (temp = es.GetItemData(6)) != null)
				this.dist_Status = (int)temp;

			// Second distance (Trennschicht) from items 16 to 18; only item 36 overwrites these.
			if ( (temp = es.GetItemData(18)) != null)
				this.echosVermessen_2 = (int)temp;
			if ( (temp = es.GetItemData(16)) != null)
				this.distanz_2 = (double)temp;
			if ( (temp = es.GetItemData(17)) != null)
				this.dist_Status_2 = (int)temp;

            // The Abgleich bounds are overwritten in this order: es.Min_Abgleich/Max_Abgleich,
            // item 27, item 36, item 31, so the last present source wins.
            if ((temp = es.Min_Abgleich) != null)
                this.dMin_Abgleich = (double)temp;
            if ((temp = es.Max_Abgleich) != null)
                this.dMax_Abgleich = (double)temp;

            // P3 summary info replaces the distance, its status and the Abgleich bounds read
            // above.
            if ((temp = es.GetItemData(27)) != null)
            {
                AdditionalInformationEchoCurveP3 addInfo = (AdditionalInformationEchoCurveP3)temp;
                this.distanz = addInfo.Distance;
                // DistanceStatus 2 maps to 1 and hides the marker; any other value maps to 0 and
                // lets it be drawn.
                this.dist_Status = (addInfo.DistanceStatus == (uint)2) ? 1 : 0;
                // LevelEchoStatus 0 maps to 1, which draws the marker solid black without the
                // white inner stroke.
                this.echosVermessen = (addInfo.LevelEchoStatus == (uint)0) ? 1 : 0;
                this.dMin_Abgleich = addInfo.MinAdjustment;
                this.dMax_Abgleich = addInfo.MaxAdjustment;

                this.addInfoP3 = addInfo;
            }

            // Flex P3 info sets both distances, both statuses, the Trennschicht switch and the
            // Abgleich bounds, with the same status mapping as item 27.
            if ((temp = es.GetItemData(36)) != null)
            {
                AdditionalInformationEchoCurveP3Flex addInfo = (AdditionalInformationEchoCurveP3Flex)temp;
                this.distanz = addInfo.MesswertGesamtfuellstand;
                this.dist_Status = (addInfo.MesswertstatusGesamtfuellstand == (uint)2) ? 1 : 0;
                this.distanz_2 = addInfo.MesswertTrennschicht;
                this.dist_Status_2 = (addInfo.MesswertstatusTrennschicht == (uint)2) ? 1 : 0;
                // Both echo statuses map 0 to 1 and any other value to 0.
                this.echosVermessen = (addInfo.EchoStatusGesamtfuellstand == (uint)0) ? 1 : 0;
                this.echosVermessen_2 = (addInfo.EchoStatusTrennschicht == (uint)0) ? 1 : 0;
                this.trennschichtAktiv = addInfo.TrennschichtAktiv;
                this.dMin_Abgleich = (float)addInfo.AbgleichMinGesamtfuellstand;
                this.dMax_Abgleich = (float)addInfo.AbgleichMaxGesamtfuellstand;

                // EchoStatusGesamtfuellstand 3 adds the horizontal tick to the marker and forces
                // the solid style.
                this.echoOverLength = (addInfo.EchoStatusGesamtfuellstand == 3);
                if (echoOverLength) this.echosVermessen = 1;

                this.addInfoP3Flex = addInfo;
            }

			// The flag is reset for every shot, so a percent value from the previous shot is never
			// shown.
			this.bUsePercentValue = false;
			if ((temp = es.GetItemData(30)) != null)
			{
				this.percentValue = (double)temp;
				// A NaN value leaves the flag false, and the marker label then shows the
				// percentage computed from the Abgleich bounds.
				if(!Double.IsNaN(percentValue))
					this.bUsePercentValue = true;
			}

			// Item 31 is read last, so its bounds take precedence over every other source.
			if ((temp = es.GetItemData(31)) != null)
			{
				AbgleichInformationen c_abgleichInfo = (AbgleichInformationen)temp;
				this.dMin_Abgleich = c_abgleichInfo.MinAbgleich;
				this.dMax_Abgleich = c_abgleichInfo.MaxAbgleich;
			}

			// The view range is rebuilt from the new measuring range, with the same y range as
			// SetSensorInfo gives.
			if (SensorInfo != null)
			{
				// Repeats the range choice of SetSensorInfo with the new rangeStart and rangeEnd;
				// the sensor info set before SetData still decides the y range.
				this.maxDb = SensorInfo.MaxDb;
                this.spgOffset = DtmMethodsBase.DoubleParse(SensorInfo.Spg_offset);
				ZalvarenSubDeviceId tmpSel = new ZalvarenSubDeviceId(SensorInfo.DeviceTypeNo);
                if (tmpSel.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                    actualRange = (sPlattform != "P3") ? new ViewRange(rangeStart, rangeEnd, -0.8, 1.6) : new ViewRange(rangeStart, rangeEnd, SensorInfo.MinVolt, SensorInfo.MaxVolt);
				else
                    actualRange = new ViewRange(rangeStart, rangeEnd, 0, maxDb);
			}
			else
			{
                // Without sensor info the y range defaults to 0..120, but GetBitmap will still
                // return null until sensor info is set.
                actualRange = new ViewRange(rangeStart, rangeEnd, 0, 120);
			}
		}

		/// <summary>
		/// Draws with the stored DrawingArea size, the client rectangle equal to that size, all
		/// parts except hold, and zoom 1 on both axes.
		/// </summary>
		public Bitmap GetBitmap()
		{
            EchoPictureInfo tmp = new EchoPictureInfo();
			return GetBitmap(this.drawingArea, ref tmp);
		}

        /// <summary>
        /// 0x3FFFFFFF sets bits 0 to 29, so every drawable part is on and only the hold flag at
        /// 0x40000000 is off.
        /// </summary>
        public Bitmap GetBitmap(System.Drawing.Size size, ref EchoPictureInfo infos) { return GetBitmap(size, ref infos, 0x3FFFFFFF); }
        /// <summary>
        /// Zoom factors of 1.0 go to the x and y axis Initialize calls unchanged.
        /// </summary>
        public Bitmap GetBitmap(System.Drawing.Size size, ref EchoPictureInfo infos, int iGraphParts) { return GetBitmap(size, ref infos, iGraphParts, 1.0, 1.0); }

		/// <summary>
		/// StaticBitmap Member
		/// </summary>
		/// <param name="size">FlaescheSize</param>
        /// <param name="iGraphParts">Flags</param> 
        /// <param name="infos">eventuell verdeckte Bereche des Diagramms</param>
        public Bitmap GetBitmap(System.Drawing.Size size, ref EchoPictureInfo infos, int iGraphParts, double zoomX, double zoomY) {return GetBitmap(size, new Rectangle(new Point(0,0), size), ref infos, iGraphParts, zoomX, zoomY);}

        /// <summary>
        /// Builds the whole picture in one pass: layout, axes, background marks, curves, distance
        /// markers and then units and legend, each gated by a flag bit in iGraphParts; later steps
        /// paint over earlier ones.
        /// </summary>
        public Bitmap GetBitmap(System.Drawing.Size size, Rectangle client, ref EchoPictureInfo infos, int iGraphParts, double zoomX, double zoomY)
		{
			// Without sensor info no axis type can be chosen, so the method logs and returns null
			// instead of a bitmap.
			if(SensorInfo == null)
			{
				Debug.WriteLine("Error: Missing SensorInfo", "EchoCurveViewer");
				return null;
			}

			// Rebuilt on every call, so a change of SensorInfo between calls switches between volt
			// and dB drawing.
			ZalvarenSubDeviceId tmpSel = new ZalvarenSubDeviceId(SensorInfo.DeviceTypeNo);
			UnitList tmpUnitList = new UnitList(2);
            // sDimension labels the distance markers; sDimension2 labels the x axis corner and
            // uses unit 45 where showUnit is 49.
            string sDimension = tmpUnitList.Unit(showUnit);
            int iDimmUnit = this.showUnit;
            // The axis gets the same substitution through iDimmUnit, so with unit 49 the axis and
            // corner label use unit 45 while marker values are still converted to 49.
            if (iDimmUnit == 49) iDimmUnit = 45;
            string sDimension2 = tmpUnitList.Unit(iDimmUnit);
            int iTextOffset = 0;

            this.bFlexSensor = (tmpSel.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex);

            // Bit layout: 0x01 background, 0x02 curves, 0x04 x axis, 0x08 y axis, 0x10 distance
            // markers, 0x20 grid, 0x40 second y axis; for example 0x0107 draws background, x axis
            // and, of the curves, only Ek.
            bDrawBackground =       !((iGraphParts & 0x01) == 0);
            bDrawGraph =            !((iGraphParts & 0x02) == 0);
            bDrawXAxie =            !((iGraphParts & 0x04) == 0);
            bDrawYAxie =            !((iGraphParts & 0x08) == 0);
            bDrawY2Axie =           !((iGraphParts & 0x40) == 0);
            bDrawGrid =             !((iGraphParts & 0x20) == 0);
            bDrawDistance =         !((iGraphParts & 0x010) == 0);
            bDrawCurveEk =          !((iGraphParts & 0x0100) == 0);
            bDrawCurveRw =          !((iGraphParts & 0x0400) == 0);
            bDrawCurveSe =          !((iGraphParts & 0x0200) == 0);
            bDrawCurveLk =          !((iGraphParts & 0x0800) == 0);
            // The hold bit reaches every curve object and also suppresses the P3 comparison curve.
            bHoldCurve =            !((iGraphParts & 0x40000000) == 0);
            bDrawDetectionCurveP3 = !((iGraphParts & 0x2000) == 0);
            bDrawEchoCurveP3 =      !((iGraphParts & 0x4000) == 0);
            bDrawRawCurveP3 =       !((iGraphParts & 0x01000) == 0);
            bDrawFalseSignalCurveP3 = !((iGraphParts & 0x08000) == 0);
            bDrawEchoCurveComparisonP3 = !((iGraphParts & 0x010000) == 0);
            bDrawOverfillDetectionDataP3 = !((iGraphParts & 0x020000) == 0);
            bFillOverfillDetectionDataP3 = !((iGraphParts & 0x040000) == 0);
            bRawCurveP3Volt = !((iGraphParts & 0x0100000) == 0);
            bBaselineCurveP3Volt = !((iGraphParts & 0x0200000) == 0);
            bDifferenceBaselineCurveP3Volt = !((iGraphParts & 0x0400000) == 0);
            bDetectionCurveDataFlexP3Pos = !((iGraphParts & 0x0800000) == 0);
            bDetectionCurveDataFlexP3Neg = !((iGraphParts & 0x01000000) == 0);
            bDrawFocusRangeP3 = !((iGraphParts & 0x00080000) == 0);

            // Bit 0x02000000 gates the echo lists passed to the curves, not the curves themselves.
            bDrawEchoData = !((iGraphParts & 0x02000000) == 0);

            // With the background, the margins apply and the unit label moves 10 pixels lower to
            // clear the percent labels.
            if (bDrawBackground)
            {
				DrawingArea                 = size;
                iTextOffset = 10;
            }
            else
            {
                // Assigning the field skips the margin logic of the DrawingArea setter, so
                // graphArea is set by hand below.
                drawingArea = size;
                // Curves without background fill the whole bitmap; a marker-only picture uses the
                // client rectangle as its graph area.
                if (bDrawGraph)
                {
                    graphArea.Width = size.Width;
                    graphArea.Height = size.Height;
                    graphArea.X = 0;
                    graphArea.Y = 0;
                }
                else if(bDrawDistance)
                {
                    graphArea.Width = client.Width; 
                    graphArea.Height = client.Height;
                    graphArea.X = client.X;
                    graphArea.Y = client.Y;
                }
                else
                {
                    // Axis-only strips: only one axis flag set gives a zero-height or zero-width
                    // graph area positioned from the client rectangle; other combinations keep
                    // graphArea as it was.
                    if (bDrawXAxie && !bDrawYAxie && !bDrawY2Axie)
                    {
                        graphArea.Width = client.Width;
                        graphArea.Height = 0;
                        graphArea.X = client.X;
                        graphArea.Y = 0;
                    }
                    if (!bDrawXAxie && bDrawYAxie && !bDrawY2Axie)
                    {
                        graphArea.Width = 0;
                        graphArea.Height = client.Height;
                        // The y axis strip is placed at the client's right edge, so the axis sits
                        // at the boundary between the strip and the graph.
                        graphArea.X = client.Width;
                        graphArea.Y = client.Y;
                    }
                    if (!bDrawXAxie && !bDrawYAxie && bDrawY2Axie)
                    {
                        graphArea.Width = 0;
                        graphArea.Height = client.Height;
                        graphArea.X = 0;
                        graphArea.Y = client.Y;
                    }
                }
            }

            // A 1 x 1 bitmap is returned as is if the drawing area has no positive size.
            Bitmap result = new Bitmap(1, 1);
			try
			{
                if (this.drawingArea.Width > 0 && this.drawingArea.Height > 0)
                {
                    result = new Bitmap(this.drawingArea.Width, this.drawingArea.Height);
                    // The Graphics, pens, brushes and fonts created below are not disposed in this
                    // method.
                    Graphics gr = Graphics.FromImage(result);
                    gr.TextRenderingHint = this.textRenderingHint;
                    Pen pen = new Pen(Color.Black);
                    Pen penLG = new Pen(Color.LightGray);
                    Font font = new Font("Arial", 8);
                    Brush textColor = new SolidBrush(Color.Black);

                    string sTemp = "X";
                    SizeF sizeTemp = gr.MeasureString(sTemp, font);
                    int iTextHeight = (int)Math.Floor(sizeTemp.Height / 2);
                    string s;
                    if (this.es != null)
                    {
                        s = this.es.DateStr;
                        if (bDrawBackground)
                        {
                            gr.DrawString(s, font, textColor, (float)5, (float)3);
                        }
                    }
                    // Once Zoom has run, newRange is kept and replaces actualRange on every call,
                    // overriding the ranges SetData and SetSensorInfo build later.
                    if (this.newRange != null)
                    {
                        this.actualRange = this.newRange;
                    }
                        // The x axis maps actualRange onto graphArea; its PixelPos is used later
                        // for the distance markers.
                        xax.Initialize(actualRange.Xstart, actualRange.Xend, graphArea, zoomX, iDimmUnit);

                    // Flex sensors use volt scaling on the main y axis; on P2 a second dB axis
                    // from 0 to maxDb is added, drawn under the Y2 flag.
                    if (bFlexSensor)
                    {
                        yvoltax.Initialize(this.actualRange.Ystart, this.actualRange.Yend, this.graphArea, zoomY);
                        if (this.sPlattform != "P3")
                        {
                            yax.Initialize(0, this.maxDb, this.graphArea, 1);
                            yax.Is2ndAxie = true;
                        }
                    }
                    else
                    {
                        // Non-flex sensors use the dB axis with the zoomed range.
                        yax.Initialize(this.actualRange.Ystart, this.actualRange.Yend, this.graphArea, zoomY);
                        yax.Is2ndAxie = false;
                        // Writing the axis Min and Max back keeps actualRange in step with the y
                        // bounds the axis actually drew.
                        this.actualRange.Ystart = yax.Min;
                        this.actualRange.Yend = yax.Max;
                    }

                    // Shades the region outside the Abgleich range light grey and marks its two
                    // ends with triangles labelled 0 % and 100 %.
                    if (bDrawBackground && this.es != null)
                    {
                        //Abgleichbereich kennzeichnen
                        double begin = (dMin_Abgleich - this.actualRange.Xstart) * graphArea.Width / (this.actualRange.Xend - this.actualRange.Xstart);
                        // Maps a distance to a pixel offset inside the graph area: (value -
                        // Xstart) * Width / (Xend - Xstart); for example 2.5 on a 0..10 range with
                        // width 330 gives 82.
                        double end = (dMax_Abgleich - this.actualRange.Xstart) * graphArea.Width / (this.actualRange.Xend - this.actualRange.Xstart);
                        // Outside P3, the pixel offsets are passed through ConvertUnit from
                        // showUnit to unit 45 before use.
                        int iLeftX = (int)(UnitConversionTable.ConvertUnit(begin, this.showUnit, 45));
                        int iRightX = (int)(UnitConversionTable.ConvertUnit(end, this.showUnit, 45));
                        if (sPlattform == "P3")
                        {
                            iLeftX = (int)begin;
                            iRightX = (int)end;
                        }
                        // Each label starts out with the bound it belongs to: the minimum bound
                        // gets 0 % and the maximum bound gets 100 %.
                        string sLeftPercent = "0 %";
                        string sRightPercent = "100 %";
                        // After this swap iLeftX always holds the larger pixel and iRightX the
                        // smaller one, and each percent label moves with its pixel.
                        if (iRightX > iLeftX)
                        {
                            int itemp = iLeftX;
                            iLeftX = iRightX;
                            iRightX = itemp;

                            string stemp = sLeftPercent;
                            sLeftPercent = sRightPercent;
                            sRightPercent = stemp;
                        }
                        // The light grey is near white but not pure white, so MakeTransparent at
                        // the end leaves the shading visible.
                        SolidBrush Abgleichbereichbrush = new SolidBrush(Color.FromArgb(0xF0, 0xF0, 0xF0));
                        // Shades from the graph's left edge up to the smaller pixel; a negative
                        // value means that bound is off the left side and nothing is drawn.
                        if (iRightX >= 0)
                        {
                            gr.FillRectangle(Abgleichbereichbrush, this.graphArea.X, this.graphArea.Y, iRightX, this.graphArea.Height);
                            // The triangle points right from the smaller bound and the one below
                            // points left from the larger bound, so both point away from the
                            // unshaded range.
                            Point[] triangle = { new Point(this.graphArea.X + iRightX, this.graphArea.Y + this.graphArea.Height), new Point(this.graphArea.X + iRightX, this.graphArea.Y + this.graphArea.Height - 15), new Point(this.graphArea.X + iRightX + 7, this.graphArea.Y + this.graphArea.Height) };
                            gr.FillPolygon(Brushes.Black, triangle);
                            SizeF sMetricSize = gr.MeasureString(sRightPercent, font);
                            Point p = new Point(this.graphArea.X + iRightX, this.graphArea.Y + this.graphArea.Height);
                            gr.DrawString(sRightPercent, font, Brushes.Black, p.X - sMetricSize.Width / 2, p.Y + 2);
                        }
                        // Shades from the larger pixel to the right edge; a pixel of zero or less
                        // skips it.
                        if (iLeftX > 0)
                        {
                            gr.FillRectangle(Abgleichbereichbrush, this.graphArea.X + iLeftX, this.graphArea.Y, this.graphArea.Width - iLeftX, this.graphArea.Height);
                            Point[] triangle = { new Point(this.graphArea.X + iLeftX, this.graphArea.Y + this.graphArea.Height), new Point(this.graphArea.X + iLeftX, this.graphArea.Y + this.graphArea.Height - 15), new Point(this.graphArea.X + iLeftX - 7, this.graphArea.Y + this.graphArea.Height) };
                            gr.FillPolygon(Brushes.Black, triangle);
                            SizeF sMetricSize = gr.MeasureString(sLeftPercent, font);
                            Point p = new Point(this.graphArea.X + iLeftX, this.graphArea.Y + this.graphArea.Height);
                            gr.DrawString(sLeftPercent, font, Brushes.Black, p.X - sMetricSize.Width / 2, p.Y + 2);
                        }

                        // The text offset is only updated in this branch, so without the
                        // background the x axis keeps the offset from the previous call.
                        this.xax.TextOffset = iTextOffset;
                    }
                    // Axes are drawn after the shading so the grid lines lie on top of it.
                    this.xax.Draw(gr, this.bDrawGrid, this.bDrawXAxie);

                    if (bFlexSensor)
                    {
                        this.yvoltax.Draw(gr, this.bDrawGrid, this.bDrawYAxie);
                        if (this.sPlattform != "P3") this.yax.Draw(gr, this.bDrawGrid, this.bDrawY2Axie);
                    }
                    else
                        this.yax.Draw(gr, this.bDrawGrid, this.bDrawYAxie);

                    // Dashed reference lines: the end of the Stoerecho store from the Se curve,
                    // and the probe length and effective Stoersignalausblendung from flex P3 info.
                    if (bDrawBackground)
                    {
                        if (this.echoCurveSe != null)
                        {
                            // EndStoerechospeicher is divided by 100 before it goes through the
                            // same pixel mapping as the other x values.
                            int iPosX = (int)((this.echoCurveSe.EndStoerechospeicher / 100 - this.actualRange.Xstart) * this.graphArea.Width / (this.actualRange.Xend - this.actualRange.Xstart));
                            Pen dashPen = new Pen(Color.Blue);
                            dashPen.DashStyle = DashStyle.Dash;
                            dashPen.DashPattern = new float[] { 5.0F, 5.0F };
                            gr.DrawLine(dashPen, this.graphArea.X + iPosX, this.graphArea.Y, this.graphArea.X + iPosX, this.graphArea.Y + this.graphArea.Height);
                        }

                        // addInfoP3Flex is not cleared by SetData or ClearData, so these lines
                        // keep showing the last flex info received.
                        if (SensorInfo.IsFlexP3() && (addInfoP3Flex != null))
                        {
                            System.Drawing.StringFormat VertAlign = new StringFormat();
                            VertAlign.FormatFlags = StringFormatFlags.DirectionVertical;

                            // The vertical texts end 16 pixels above the graph bottom, because far
                            // alignment makes the text end at this y.
                            int imulti = graphArea.Height - 16;
                            VertAlign.Alignment = StringAlignment.Far;
                            int iPosX = (int)((addInfoP3Flex.SondenLaenge - this.actualRange.Xstart) * this.graphArea.Width / (this.actualRange.Xend - this.actualRange.Xstart));
                            Pen dashPen = new Pen(Color.CadetBlue);
                            dashPen.DashStyle = DashStyle.Dash;
                            dashPen.DashPattern = new float[] { 5.0F, 3.0F };
                            gr.DrawLine(dashPen, this.graphArea.X + iPosX, this.graphArea.Y, this.graphArea.X + iPosX, this.graphArea.Y + this.graphArea.Height);
                            // A line closer to the left edge than one font height gets its text
                            // placed to the right of the line instead of to its left.
                            if (iPosX > font.Height + 1)
                            {
                                VertAlign.LineAlignment = StringAlignment.Far;
                                DrawVerticalText(gr, this.sSondenLaengeText, font, Brushes.CadetBlue, this.graphArea.X + iPosX-3, this.graphArea.Y + imulti, VertAlign);
                            }
                            else
                            {
                                VertAlign.LineAlignment = StringAlignment.Near;
                                DrawVerticalText(gr, this.sSondenLaengeText, font, Brushes.CadetBlue, this.graphArea.X + iPosX, this.graphArea.Y + imulti, VertAlign);
                            }
                            // The pen is replaced before the second line; the first line's pen is
                            // not reused.
                            iPosX = (int)((addInfoP3Flex.EndeWirksameStoersignalausblendung - this.actualRange.Xstart) * this.graphArea.Width / (this.actualRange.Xend - this.actualRange.Xstart));
                            dashPen = new Pen(Color.Blue);
                            dashPen.DashStyle = DashStyle.Dash;
                            dashPen.DashPattern = new float[] { 5.0F, 3.0F };
                            gr.DrawLine(dashPen, this.graphArea.X + iPosX, this.graphArea.Y, this.graphArea.X + iPosX, this.graphArea.Y + this.graphArea.Height);
                            if (iPosX > font.Height + 1)
                            {
                                VertAlign.LineAlignment = StringAlignment.Far;
                                DrawVerticalText(gr, this.sStoersignalAusblendungText, font, Brushes.Blue, this.graphArea.X +iPosX - 3, this.graphArea.Y+imulti, VertAlign);
                            }
                            else
                            {
                                VertAlign.LineAlignment = StringAlignment.Near;
                                DrawVerticalText(gr, this.sStoersignalAusblendungText, font, Brushes.Blue, this.graphArea.X +iPosX, this.graphArea.Y+imulti, VertAlign);
                            }
                        }
                    }

                    if (bDrawGraph)
                    {
                        // Local copies let bDrawEchoData drop the echo lists for this drawing
                        // without touching the stored fields.
                        EchodatenType c_echos = this.echos;
                        EchosDataP3 c_echos3 = this.echosP3;
                        if (!bDrawEchoData)
                        {
                            c_echos = null;
                            c_echos3 = null;
                        }

                        // Drawing order decides layering: Lk first, then Se, Ek and Rw, then the
                        // P3 curves, then the flex volt curves and detection lines on top.
                        if (this.echoCurveLk != null && bDrawCurveLk)
                        {
                            Curve tmpCurve = new Curve(this.echoCurveLk, c_echos, xax, yax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.DrawLogEk(gr);
                        }
                        // For flex sensors the Se curve is drawn on the volt axis; device types
                        // starting with "5" use DrawVoltFlex5x, all others DrawVolt with the
                        // voltage offset.
                        if (this.echoCurveSe != null && bDrawCurveSe)
                        {
                            if (bFlexSensor)
                            {
                                Curve tmpCurve = new Curve(this.echoCurveSe, this.stoerEchos, xax, yvoltax, graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                if (tmpSel.DeviceTypeNo.StartsWith("5"))
                                    tmpCurve.DrawVoltFlex5x(gr);
                                else
                                    tmpCurve.DrawVolt(gr, spgOffset);
                            }
                            else
                            {
                                // The slopes are static on Curve, so they must be set before this
                                // Se curve is built, and they stay set for any later Curve use.
                                Curve.StoerechoSteigungAnfang = SteigungSeAnfang;
                                Curve.StoerechoSteigungEnde = SteigungSeEnde;
                                Curve tmpCurve = new Curve(this.echoCurveSe, this.stoerEchos, xax, yax, this.graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                tmpCurve.Draw(gr);
                            }
                        }
                        // Same flex split as the Se curve, but with the optional echo list instead
                        // of stoerEchos.
                        if (this.echoCurveEk != null && bDrawCurveEk)
                        {
                            if (bFlexSensor)
                            {
                                Curve tmpCurve = new Curve(this.echoCurveEk, c_echos, xax, yvoltax, this.graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                if (tmpSel.DeviceTypeNo.StartsWith("5"))
                                    tmpCurve.DrawVoltFlex5x(gr);
                                else
                                    tmpCurve.DrawVolt(gr, spgOffset);
                            }
                            else
                            {
                                Curve tmpCurve = new Curve(this.echoCurveEk, c_echos, xax, yax, this.graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                tmpCurve.Draw(gr);
                            }
                        }
                        if (this.echoCurveRw != null && bDrawCurveRw)
                        {
                            if (bFlexSensor)
                            {
                                Curve tmpCurve = new Curve(this.echoCurveRw, c_echos, xax, yvoltax, graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                if (tmpSel.DeviceTypeNo.StartsWith("5"))
                                    tmpCurve.DrawVoltFlex5x(gr);
                                else
                                    tmpCurve.DrawVolt(gr, spgOffset);
                            }
                            else
                            {
                                Curve tmpCurve = new Curve(this.echoCurveRw, c_echos, xax, yax, this.graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                tmpCurve.Draw(gr);
                            }
                        }
                        // Overfill detection always uses the dB axis; the fill flag decides
                        // whether the area is filled.
                        if (this.overfillingDetectionDataP3 != null && this.bDrawOverfillDetectionDataP3)
                        {
                            OverfillingDetectionCurve overfillingDetectionCurve = new OverfillingDetectionCurve(this.overfillingDetectionDataP3, xax, yax, this.graphArea);
                            overfillingDetectionCurve.HoldCurve = bHoldCurve;
                            overfillingDetectionCurve.Draw(gr, this.bFillOverfillDetectionDataP3);
                        }
                        // The comparison curve is left out entirely while the hold flag is set.
                        if (this.echoCurveComparisonP3 != null && this.bDrawEchoCurveComparisonP3 && !bHoldCurve)
                        {
                            if (bFlexSensor)
                            {
                                Curve tmpCurve = new Curve(this.echoCurveComparisonP3, c_echos3, xax, yvoltax, this.graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                tmpCurve.Draw(gr);
                            }
                            else
                            {
                                Curve tmpCurve = new Curve(this.echoCurveComparisonP3, c_echos3, xax, yax, this.graphArea);
                                tmpCurve.HoldCurve = bHoldCurve;
                                tmpCurve.Draw(gr);
                            }
                        }
                        // The P3 raw, false-signal, detection and echo curves always use the dB
                        // axis, even for flex sensors.
                        if (this.rawCurveP3 != null && this.bDrawRawCurveP3)
                        {
                            Curve tmpCurve = new Curve(this.rawCurveP3, c_echos3, xax, yax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);
                        }
                        if (this.falseSignalCurveP3 != null && this.bDrawFalseSignalCurveP3)
                        {
                            Curve tmpCurve = new Curve(this.falseSignalCurveP3, c_echos3, xax, yax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);
                        }
                        if (this.detectionCurveP3 != null && this.bDrawDetectionCurveP3)
                        {
                            Curve tmpCurve = new Curve(this.detectionCurveP3, c_echos3, xax, yax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);
                        }
                        if (this.echoCurveP3 != null && this.bDrawEchoCurveP3)
                        {
                            Curve tmpCurve = new Curve(this.echoCurveP3, c_echos3, xax, yax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);
                        }
                        // The flex P3 voltage curves always use the volt axis and receive the P3
                        // echo list.
                        if (this.rawCurveP3Volt != null && this.bRawCurveP3Volt)
                        {
                            Curve tmpCurve = new Curve(this.rawCurveP3Volt, c_echos3, xax, yvoltax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);

                        }
                        if (this.baselineCurveP3Volt != null && this.bBaselineCurveP3Volt)
                        {
                            Curve tmpCurve = new Curve(this.baselineCurveP3Volt, c_echos3, xax, yvoltax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);

                        }
                        if (this.differenceBaselineCurveP3Volt != null && this.bDifferenceBaselineCurveP3Volt)
                        {
                            Curve tmpCurve = new Curve(this.differenceBaselineCurveP3Volt, c_echos3, xax, yvoltax, this.graphArea);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);

                        }
                        // The same detection data is drawn twice, once with the last constructor
                        // argument false for the positive line and once with true for the negative
                        // line, each under its own flag.
                        if (this.detectionCurveDataFlexP3 != null && this.bDetectionCurveDataFlexP3Pos)
                        {
                            Curve tmpCurve = new Curve(this.detectionCurveDataFlexP3, xax, yvoltax, this.graphArea, false);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);
                        }
                        if (this.detectionCurveDataFlexP3 != null && this.bDetectionCurveDataFlexP3Neg)
                        {
                            Curve tmpCurve = new Curve(this.detectionCurveDataFlexP3, xax, yvoltax, this.graphArea, true);
                            tmpCurve.HoldCurve = bHoldCurve;
                            tmpCurve.Draw(gr);
                        }
                    }

                    // Draws the distance markers in the top margin above the graph, each with a
                    // label that moves to fit inside the x axis range.
                    if (this.bDrawDistance)
                    {
                        // The 5-pixel black pen forms the marker; the 3-pixel white pen drawn
                        // inside it becomes transparent with MakeTransparent, leaving a hollow
                        // outline.
                        Pen pen1 = new Pen(Color.Black); Pen pen2 = new Pen(Color.White);
                        pen1.SetLineCap(LineCap.Flat, LineCap.RoundAnchor, DashCap.Round);
                        pen1.Width = 5; pen2.SetLineCap(LineCap.Flat, LineCap.RoundAnchor, DashCap.Round);
                        pen2.Width = 3;
                        int iPosX = 0;
                        int iPosX2 = 0;
                        // With a top margin of 20 the marker runs from y 0 to 19; for device type
                        // "67" the first marker is drawn from 6 to 19 and the second from -9 to 4,
                        // above it.
                        int y = this.marginTop - 1;
                        int y2 = this.marginTop - 20;
                        int y3 = this.marginTop - 1;
                        int y4 = this.marginTop - 20;
                        string note1 = this.sDistanzString;
                        bool bInformationen1 = false;
                        bool bInformationen2 = false;
                        // Device type "67" flex sensors always get two markers, with the first
                        // labelled as Trennschicht.
                        if (SensorInfo.IsFlex() && SensorInfo.DeviceType() == "67")
                        {
                            bInformationen1 = true;
                            y = this.marginTop - 1;
                            y2 = this.marginTop - 14;
                            y3 = this.marginTop - 16;
                            y4 = this.marginTop - 29;
                            note1 = this.sDistanzTrennschichtString;
                        }

                        // Substring needs at least two characters; a shorter device type throws,
                        // and the outer catch ends the drawing there.
                        if (SensorInfo.IsFlex() && SensorInfo.DeviceType().Substring(0, 2) == "18")
                        {
                            bInformationen2 = true;
                            if (trennschichtAktiv)
                            {
                                y = this.marginTop - 1;
                                y2 = this.marginTop - 14;
                                y3 = this.marginTop - 16;
                                y4 = this.marginTop - 29;
                            }
                        }


                        // Sensor strings give the Abgleich bounds for the percentage; an empty
                        // string falls back to the values SetData stored.
                        double Abgleich1 = DtmMethodsBase.DoubleParse(this.SensorInfo.Max_abgleich);
                        double Abgleich2 = DtmMethodsBase.DoubleParse(this.SensorInfo.Min_abgleich);
                        if (this.SensorInfo.Max_abgleich == "") Abgleich1 = this.dMax_Abgleich;
                        if (this.SensorInfo.Min_abgleich == "") Abgleich2 = this.dMin_Abgleich;

                        // Status 0 is the only status that draws the marker; 1, as set by
                        // ClearData and SetData, hides it.
                        if (dist_Status == 0)
                        {
                            // Markers outside the graph's horizontal extent are skipped along with
                            // their labels.
                            iPosX = xax.PixelPos(this.distanz);
                            if (iPosX >= graphArea.Left && iPosX < graphArea.Right - 1)
                            {
                                // Half the pen width, 2 pixels here, so the over-length tick
                                // starts at the marker's right side.
                                int imulti = (int)Math.Floor(pen1.Width / 2);
                                gr.DrawLine(pen1, iPosX, y2, iPosX, y);
                                if (echoOverLength) gr.DrawLine(new Pen(pen1.Brush, pen1.Width), iPosX + imulti, y2 + imulti, iPosX + imulti + 5, y2 + imulti);
                                // Status 1 gives a solid black marker; any other value gets the
                                // white inner stroke.
                                if (this.echosVermessen != 1)
                                {
                                    gr.DrawLine(pen2, iPosX, y2 + 1, iPosX, y - 2);
                                    if (echoOverLength) gr.DrawLine(new Pen(pen2.Brush, pen2.Width), iPosX, y2 + imulti, iPosX + imulti + 4, y2 + imulti);

                                }
                                // distanz is held in unit 45 and converted for display; unit 49
                                // shows no decimals and unit 47 shows two.
                                double dtemp = UnitConversionTable.ConvertUnit(this.distanz, 45, this.showUnit);
                                string distString = dtemp.ToString("0.000");
                                if(this.showUnit == 49) distString = dtemp.ToString("0");
                                if(this.showUnit == 47) distString = dtemp.ToString("0.00");
                                // Without a valid stored percent value, it is computed from the
                                // Abgleich bounds.
                                double dtempPercent = 0;
                                if (bUsePercentValue)
                                    dtempPercent = this.percentValue;
                                else
                                {
                                    // Example: distance 2.5 with Abgleich1 4.5 and Abgleich2 0.5
                                    // gives (2.5 - 0.5) / (4.5 - 0.5) * 100 = 50 %.
                                    dtempPercent = (dtemp - Abgleich2) / (Abgleich1 - Abgleich2) * 100;
                                    // Clamped to -10..110; equal bounds give an infinite value
                                    // that clamps, while NaN passes both tests unchanged.
                                    if (dtempPercent > 110) dtempPercent = 110;
                                    if (dtempPercent < -10) dtempPercent = -10;
                                }

                                string percent = dtempPercent.ToString("0.00") + " %";

                                //Gesamtfüllstand
                                string notetemp1 = note1 + ": " + distString + " " + sDimension;
                                // notetemp2 differs from notetemp1 only when a percentage is
                                // added, where it omits the percent caption.
                                string notetemp2 = note1 + ": " + distString + " " + sDimension;
                                string notetemp3 = distString + " " + sDimension;
                                // The percentage goes on a second line except on device type "18"
                                // flex sensors.
                                if (bUsePercentValue || this.bShowCalculatedPercentValues)
                                    if (!bInformationen2)
                                {
                                    notetemp1 = notetemp1 + "\r\n" + this.sDistanzProzentString + ": " + percent;
                                    notetemp2 = notetemp2 + "\r\n" + percent;
                                    notetemp3 = notetemp3 + "\r\n" + percent;
                                }

                                // For device type "67" the labels are rebuilt on one line, with ";
                                // " in place of the line break, to fit in the smaller space of the
                                // stacked markers.
                                if (bInformationen1)
                                {
                                    notetemp1 = note1 + ": " + distString + " " + sDimension;
                                    notetemp2 = note1 + ": " + distString + " " + sDimension;
                                    notetemp3 = distString + " " + sDimension;
                                    if (bUsePercentValue || this.bShowCalculatedPercentValues)
                                    {
                                        notetemp1 = notetemp1 + "; " + this.sDistanzProzentString + ": " + percent;
                                        notetemp2 = notetemp2 + "; " + percent;
                                        notetemp3 = notetemp3 + "; " + percent;
                                    }
                                }
                                // Größe des Textes
                                SizeF s1 = gr.MeasureString(notetemp1, font);
                                SizeF s2 = gr.MeasureString(notetemp2, font);
                                SizeF s3 = gr.MeasureString(notetemp3, font);
                                // The label is placed 7 pixels to the right or to the left of the
                                // marker.
                                int x1 = iPosX + 7;
                                int x2 = iPosX - 7;
                                // Fitting order: full label right, full label left, then the
                                // medium label right or left, then the short label right, and
                                // finally the short label left even if it overflows.
                                int xx = xax.PixelPos(xax.Max);
                                int xn = xax.PixelPos(xax.Min);

                                // Ausgabetext rechts oben dran einpassen
                                if (x1 + s1.Width <= xx)
                                    gr.DrawString(notetemp1, font, textColor, x1, y - s1.Height);
                                else
                                    if (x2 - s1.Width >= xn)
                                        gr.DrawString(notetemp1, font, textColor, x2 - s1.Width, y - s1.Height);
                                    else
                                        if (x1 + s2.Width <= xx)
                                            gr.DrawString(notetemp2, font, textColor, x1, y - s2.Height);
                                        else
                                            if (x2 - s2.Width >= xn)
                                                gr.DrawString(notetemp2, font, textColor, x2 - s2.Width, y - s2.Height);
                                            else
                                                if (x1 + s3.Width <= xx)
                                                    gr.DrawString(notetemp3, font, textColor, x1, y - s3.Height);
                                                else
                                                    gr.DrawString(notetemp3, font, textColor, x2 - s3.Width, y - s3.Height);
                            }
                        }

                        // The second marker appears for device type "67", and for device type "18"
                        // only when Trennschicht is active.
                        if (bInformationen1 || (bInformationen2 && trennschichtAktiv))
                            if (dist_Status_2 == 0)
                            {
                                {
                                    // Same pixel range test and solid or hollow styling as the
                                    // first marker, but drawn at y3 to y4.
                                    iPosX2 = xax.PixelPos(this.distanz_2);
                                    if (iPosX2 >= graphArea.Left && iPosX2 < graphArea.Right - 1)
                                    {
                                        gr.DrawLine(pen1, iPosX2, y4, iPosX2, y3);
                                        if (this.echosVermessen_2 != 1)
                                            gr.DrawLine(pen2, iPosX2, y4 + 1, iPosX2, y3 - 2);

                                        double dtemp = UnitConversionTable.ConvertUnit(this.distanz_2, 45, this.showUnit);
                                        string distString = dtemp.ToString("0.000");
                                        if (this.showUnit == 49) distString = dtemp.ToString("0");
                                        if(this.showUnit == 47) distString = dtemp.ToString("0.00");
                                        double dtempPercent = 0;
                                        // Always uses the computed percentage, never percentValue,
                                        // with the same clamp as above.
                                        dtempPercent = (dtemp - Abgleich2) / (Abgleich1 - Abgleich2) * 100;
                                        if (dtempPercent > 110) dtempPercent = 110;
                                        if (dtempPercent < -10) dtempPercent = -10;

                                        string percent = dtempPercent.ToString("0.00") + " %";

                                        string notetemp1 = this.sDistanzFuellstandString + ": " + distString + " " + sDimension;
                                        string notetemp2 = this.sDistanzFuellstandString + ": " + distString + " " + sDimension;
                                        string notetemp3 = distString + " " + sDimension;
                                        // The percentage is appended only when calculated values
                                        // are enabled.
                                        if (this.bShowCalculatedPercentValues)
                                        {
                                            notetemp1 = notetemp1 + "; " + this.sDistanzProzentString + ": " + percent;
                                            notetemp2 = notetemp2 + "; " + percent;
                                            notetemp3 = notetemp3 + "; " + percent;
                                        }
                                        // With an active Trennschicht on type "18" the label is
                                        // rebuilt from the Trennschicht text without a percentage.
                                        if (bInformationen2 && trennschichtAktiv)
                                        {
                                            notetemp1 = this.sDistanzTrennschichtString + ": " + distString + " " + sDimension;
                                            notetemp2 = note1 + ": " + distString + " " + sDimension;
                                            notetemp3 = distString + " " + sDimension;
                                        }
                                        // Größe des Textes
                                        SizeF s1 = gr.MeasureString(notetemp1, font);
                                        SizeF s2 = gr.MeasureString(notetemp2, font);
                                        SizeF s3 = gr.MeasureString(notetemp3, font);
                                        // Labels go at y4, the top of this marker, using the same
                                        // fitting order as the first marker.
                                        int x1 = iPosX2 + 7;
                                        int x2 = iPosX2 - 7;
                                        int xx = xax.PixelPos(xax.Max);
                                        int xn = xax.PixelPos(xax.Min);

                                        // Ausgabetext rechts oben dran einpassen
                                        if (x1 + s1.Width <= xx)
                                            gr.DrawString(notetemp1, font, textColor, x1, y4);
                                        else
                                            if (x2 - s1.Width >= xn)
                                                gr.DrawString(notetemp1, font, textColor, x2 - s1.Width, y4);
                                            else
                                                if (x1 + s2.Width <= xx)
                                                    gr.DrawString(notetemp2, font, textColor, x1, y4);
                                                else
                                                    if (x2 - s2.Width >= xn)
                                                        gr.DrawString(notetemp2, font, textColor, x2 - s2.Width, y4);
                                                    else
                                                        if (x1 + s3.Width <= xx)
                                                            gr.DrawString(notetemp3, font, textColor, x1, y4);
                                                        else
                                                            gr.DrawString(notetemp3, font, textColor, x2 - s3.Width, y4);
                                    }
                                }
                            }
                    }

                    // Unit captions, frame and legend are drawn last, so the frame lies over the
                    // curve edges.
                    if (this.bDrawBackground)
                    {
                        // The left axis caption is V for flex sensors and dB otherwise; a second
                        // dB caption appears on the right only for flex on P2, where the second
                        // axis exists.
                        string sYUnit = "dB";
                        string sY2Unit = "dB";
                        if (bFlexSensor) sYUnit = "V";

                        gr.DrawString(sYUnit, font, textColor, (float)5, (float)marginTop - 20);
                        // The x axis unit sits just right of the graph's bottom right corner,
                        // lowered by the text offset when the background is drawn.
                        gr.DrawString(sDimension2, font, textColor, (float)this.graphArea.Right + (float)6, (float)this.graphArea.Bottom + (float)4 + iTextOffset);
                        if (bFlexSensor && this.sPlattform == "P2")
                            gr.DrawString(sY2Unit, font, textColor, (float)this.graphArea.Right + (float)6, (float)marginTop - 20);

                        gr.DrawRectangle(pen, this.graphArea);
                        // Legend entries run left to right along the bottom edge of the bitmap,
                        // each advancing the next position by its width plus 10 pixels.
                        float distance = 0;
                        if (this.echoCurveRw != null)
                        {
                            // Each entry is shown whenever its curve data exists, even if the
                            // curve's draw flag was off.
                            string noteg1 = "-- " + this.sEchoCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Red, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }

                        if (this.echoCurveEk != null)
                        {
                            string noteg1 = "-- " + this.sDetectionCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            if(bFlexSensor)
                                gr.DrawString(noteg1, font, Brushes.Green, distance, DrawingArea.Height - sg1.Height);
                            else
                                gr.DrawString(noteg1, font, Brushes.Black, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }
                        if (this.echoCurveSe != null)
                        {
                            string noteg1 = "-- " + this.sStoerSignalCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Blue, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }

                        if (this.echoCurveLk != null)
                        {
                            string noteg1 = "-- " + this.sLogEchoCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Black, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }

                        // The P3 entries reuse the P2 titles with their own colours.
                        if (this.echoCurveP3 != null)
                        {
                            string noteg1 = "-- " + this.sEchoCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Red, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }

                        if (this.detectionCurveP3 != null)
                        {
                            string noteg1 = "-- " + this.sDetectionCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Black, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }
                        if (this.falseSignalCurveP3 != null)
                        {
                            string noteg1 = "-- " + this.sStoerSignalCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Blue, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }

                        if (this.rawCurveP3 != null)
                        {
                            string noteg1 = "-- " + this.sLogEchoCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.DarkSeaGreen, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }

                        // Volt curve entries exist only for raw and baseline; the difference
                        // baseline and detection lines get no legend entry.
                        if (this.rawCurveP3Volt != null)
                        {
                            string noteg1 = "-- " + this.sEchoCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Red, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }

                        if (this.baselineCurveP3Volt != null)
                        {
                            string noteg1 = "-- " + this.sDetectionCurve;
                            SizeF sg1 = gr.MeasureString(noteg1, font);
                            gr.DrawString(noteg1, font, Brushes.Blue, distance, DrawingArea.Height - sg1.Height);
                            distance = distance + sg1.Width + 10;
                        }
                    }


                    // Flush completes the queued drawing before the bitmap leaves the method.
                    gr.Flush();
                }
			}
			catch(Exception ex)
			{
				// Any drawing error is only logged; the bitmap is returned with whatever was drawn
				// before the failure.
				Debug.WriteLine("GetBitmap Error: " + ex.Message, "EchoCurveViewer");
			}
			// Set even when the drawing failed.
			this.bClear = true;
			try
			{
				// All pure-white pixels become transparent, including the white inner stroke of
				// hollow markers, so the picture can be laid over another surface.
				result.MakeTransparent(System.Drawing.Color.White);
			}
			catch(Exception ex)
			{
				Debug.WriteLine("GetBitmap Error: " + ex.Message, "EchoCurveViewer");
			}
			// Never null once SensorInfo is set; the result is at least the 1 x 1 bitmap.
			return result;
		}

        /// <summary>
        /// Setting MaxDb directly is overwritten the next time SetSensorInfo or SetData reads
        /// SensorInfo.MaxDb.
        /// </summary>
        public double MaxDb { get { return (maxDb); } set { this.maxDb = value; } }
        /// <summary>
        /// SetData overwrites RangeStart with es.MB_Start.
        /// </summary>
        public double RangeStart { get { return rangeStart; } set { rangeStart = value; } }

        /// <summary>
        /// Takes effect on the next GetBitmap, for both the axis unit and the marker values.
        /// </summary>
        public int ShowUnit { get { return (showUnit); } set { this.showUnit = value; } }

        public bool Extended { get { return (bExtended); } set { this.bExtended = value; } }
        /// <summary>
        /// Only the exact string "P3" selects P3 behaviour; any other value is handled like "P2",
        /// except the second dB caption, which needs exactly "P2".
        /// </summary>
        public string Plattform { get { return (sPlattform); } set { this.sPlattform = value; } }

        public string SondenLaengeText { set { this.sSondenLaengeText = value; } }
        public string StoersignalAusblendungText { set { this.sStoersignalAusblendungText = value; } }

        /// <summary>
        /// Draws the text rotated by -90 degrees so it reads upwards, then places it relative to
        /// (iPosX, iPosY) using the alignments of sf.
        /// </summary>
        private void DrawVerticalText(System.Drawing.Graphics gr, string sText, System.Drawing.Font font, System.Drawing.Brush textColor, int iPosX, int iPosY, System.Drawing.StringFormat sf)
		{
			// The bitmap swaps the measured width and height, plus one pixel each, so the rotated
			// text fits.
			SizeF size = gr.MeasureString(sText, font);
			Bitmap bitmap = new Bitmap((int)size.Height + 1, (int)size.Width + 1);
			Graphics tgr = Graphics.FromImage(bitmap);
            tgr.TextRenderingHint = this.textRenderingHint;

            // The translation and the -90 degree rotation turn the drawing so the string runs
            // upwards; the x offset at the next step shifts it to where it fits on the small
            // bitmap.
            tgr.TranslateTransform(0, bitmap.Width);
			tgr.RotateTransform(-90);
			tgr.DrawString(sText, font, textColor, bitmap.Width-bitmap.Height, 0);
			tgr.ResetTransform();
			tgr.Flush();
			int left = 0; int top = 0;
			// StringAlignment values are Near 0, Center 1 and Far 2, so Center is tested first and
			// Near needs no shift; Far moves the text up by the bitmap height so it ends at iPosY.
			if((sf.Alignment & StringAlignment.Center) == StringAlignment.Center)
				top = -bitmap.Height / 2;
			else if((sf.Alignment & StringAlignment.Far) == StringAlignment.Far)
				top = -bitmap.Height;
			// LineAlignment shifts horizontally: Far puts the text left of iPosX, Near leaves it
			// to the right.
			if((sf.LineAlignment & StringAlignment.Center) == StringAlignment.Center)
				left = -bitmap.Width / 2;
			else if((sf.LineAlignment & StringAlignment.Far) == StringAlignment.Far)
				left = -bitmap.Width;

			// The temporary bitmap and its Graphics are not disposed after this draw.
			gr.DrawImage(bitmap, iPosX+left, iPosY+top);
		}
	}
}
