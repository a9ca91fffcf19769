/*
 * Shows a stored comparison echo curve for a P3 device, with a curve view filling the top panel
 * and an echo data table below a splitter. AddInitialisation creates the curve view and must run
 * before any member that uses it without a null check; it also wires the curve's events to this
 * page and initialises the table page. InitializeEchoData stores the echo manager and, if the
 * manager accepts a comparison curve request, shows a progress bar. NewComparisonCurve then builds
 * one EchoShot from device variables and hands it to both the curve and the table. A selection in
 * either view is mirrored to the other, and Release stops a pending request while communication is
 * still possible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using ZALVAREN.EddDtmSuite.Runtime;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Zusammenfassung für ComparisonCurvePageP3.
	/// </summary>
	public class ComparisonCurvePageP3 : SpecialPage
	{
		private CurveViewP3 curve;
		private EchoSensorInfo esi;
		private EchoManager manager;


		/// <summary>
		/// Splitter position, set by the last splitter drag or by SplitPositionBottom, and
		/// reapplied whenever the page is resized.
		/// </summary>
		private int iSplitPosition;

		private System.ComponentModel.IContainer components;
		// delegates for Signals
		public delegate void SelectedEchoDataIdNoEvent(int iIdNo);
		public event SelectedEchoDataIdNoEvent SelectedEchoDataIdNo;

		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelCurve;
		private EchoDataPage echoDataPage1;
        private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// True from an accepted comparison curve request in InitializeEchoData until
		/// NewComparisonCurve runs; Release reads it to decide whether the request must be stopped.
		/// </summary>
		private bool loadEchoData;

		public ComparisonCurvePageP3()
		{
			InitializeComponent();
		}

		/// <summary>The P3 curve view in comparison mode, set up with the page's context.</summary>
		protected override bool AddInitialisation()
		{
			curve = new CurveViewP3();
			curve.Context = context;
			curve.Dictionary = dictionary;
			curve.AddInit();
			// Comparison mode is set after AddInit, on the fully set up view.
			curve.Mode(CurveViewEvents.CurveViewMode.DTM_Comparison);
			curve.Dock = System.Windows.Forms.DockStyle.Fill;
			// These handlers send selection, printing, sensor info, viewer settings and table
			// visibility from the curve back to this page.
			curve.SelectedEchoDataIdNo += new CurveViewEvents.SelectedEchoDataIdNoEvent(curve_SelectedEchoDataIdNo);
			curve.PrintDocument += new CurveViewEvents.PrintDocumentEvent(curve_PrintDocument);
			curve.GetSensorInfo += new CurveViewEvents.GetSensorInfoEvent(curve_GetSensorInfo);
			curve.SetSettingsToManager += new CurveViewEvents.SetSettingsToManagerEvent(curve_SetSettingsToManager);
			curve.ShowEchoTable += new CurveViewEvents.ShowEchoTableEvent(curve_ShowEchoTable);
			panelCurve.Controls.Add(curve);
			// The table page gets the same context, parameters and dictionary as the curve.
			echoDataPage1.InitPage(context, paramList, pg, host, devData, viewSettings, blockNo, dictionary);
			return true;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelCurve = new System.Windows.Forms.Panel();
			this.echoDataPage1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics.EchoDataPage();
			this.SuspendLayout();
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 220);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(598, 4);
			this.splitter1.TabIndex = 5;
			this.splitter1.TabStop = false;
			this.splitter1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitter1_MouseUp);
			// 
			// panelCurve
			// 
			this.panelCurve.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelCurve.Location = new System.Drawing.Point(0, 0);
			this.panelCurve.Name = "panelCurve";
			this.panelCurve.Size = new System.Drawing.Size(598, 220);
			this.panelCurve.TabIndex = 6;
			// 
			// echoDataPage1
			// 
			this.echoDataPage1.BackColor = System.Drawing.Color.White;
			this.echoDataPage1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.echoDataPage1.Location = new System.Drawing.Point(0, 224);
			this.echoDataPage1.Lock = false;
			this.echoDataPage1.MinimalSize = new System.Drawing.Size(300, 150);
			this.echoDataPage1.Name = "echoDataPage1";
			this.echoDataPage1.Size = new System.Drawing.Size(598, 396);
			this.echoDataPage1.TabIndex = 0;
			this.echoDataPage1.SelectedEchoDataIdNo += new ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics.EchoDataPage.SelectedEchoDataIdNoEvent(this.echoDataPage1_SelectedEchoDataIdNo);
			// 
			// ComparisonCurvePageP3
			// 
			this.AutoScroll = true;
			this.AutoScrollMinSize = new System.Drawing.Size(250, 220);
			this.Controls.Add(this.panelCurve);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.echoDataPage1);
			this.Name = "ComparisonCurvePageP3";
			this.Size = new System.Drawing.Size(598, 336);
			this.Resize += new System.EventHandler(this.echoPage_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Resizing docked controls can move the splitter, so the stored position is put back, but
		/// only while the page is visible.
		/// </summary>
		void echoPage_Resize(object sender, System.EventArgs e)
		{
			if(this.Visible)
			{
				this.splitter1.SplitPosition = this.iSplitPosition;
			}
		}


		/// <summary>
		/// A null manager is stored as is and starts no request. Saved viewer settings are restored
		/// before the request, so the progress bar appears on the configured view.
		/// </summary>
		public void InitializeEchoData(EchoManager manager)
		{
			this.manager = manager;
			if(manager != null)
			{
				if (manager.SettingsOfViewer != null)
					this.curve.RestoreSettings(manager.SettingsOfViewer);
				if(manager.ComparisonCurveRequest())
				{
					// Marking the request as pending is what lets Release stop it later.
					this.curve.ShowProgressBar = true;
					loadEchoData = true;
				}
			}
		}

		/// <summary>
		/// Clears the loading state, then fills an EchoShot from the variables ComparisonEchoCurve,
		/// ComparisonEchoData and ComparisonEchoCurveAddData. Whatever was filled is then passed to
		/// the curve and the table.
		/// </summary>
		public void NewComparisonCurve()
		{
			this.curve.ShowProgressBar = false;
			this.loadEchoData = false;

			int uiUnitCode = 45; // Hart Unit: m;
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
			int iHartUnit = new UnitList(context.TypeData.UnitTableSelection).GetHartUnit(uiUnitCode);
			UnitConversionTable convTable = new UnitConversionTable();

			EchoShot eShot = new EchoShot();
			// The current time is the default date; it is overwritten by the stored date only when
			// the curve variable has enough fields.
			eShot.DateValue = (double)System.DateTime.Now.ToOADate();

			try
			{
				if(devData.Variables["ComparisonEchoCurve"] != null)
				{
					string strDataKomb = devData.Variables["ComparisonEchoCurve"].ValueStr;
					// Fields are separated by '#'; the value "d#c#x#y" splits into 4 parts, where
					// erg[0] is the date as an OLE Automation number and erg[1] the curve. Later
					// fields are not read.
					string [] erg = strDataKomb.Split('#');
					if(erg.Length >= 4)
					{
						if(P3Functions.IsPuls(context.DeviceTypeId))
						{
							eShot.DateValue = (double)DtmMethodsBase.DoubleParse(erg[0]);
							eShot.Items[21] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, erg[1]);
							// The range end (item 8) and MB_Start are read back from the curve
							// item just stored, so the curve item must be set first. Pulse and
							// FMCW devices use item 21, Flex uses item 32.
							eShot.Items[8] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, ((CurveDataP3)eShot.GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3)).BereichseingrenzungEnd.ToString());
							eShot.MB_Start = ((CurveDataP3)eShot.GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3)).BereichseingrenzungStart;
						}
						if(P3Functions.IsFlex(context.DeviceTypeId))
						{
							eShot.DateValue = (double)DtmMethodsBase.DoubleParse(erg[0]);
							eShot.Items[32] = new EchoShotItem(EchoShot.EchoShotItems.RawCurveP3Volt, erg[1]);
							eShot.Items[8] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, ((CurveDataP3)eShot.GetItemData((int)EchoShot.EchoShotItems.RawCurveP3Volt)).BereichseingrenzungEnd.ToString());
							eShot.MB_Start = ((CurveDataP3)eShot.GetItemData((int)EchoShot.EchoShotItems.RawCurveP3Volt)).BereichseingrenzungStart;
						}
						if(P3Functions.IsFmcw(context.DeviceTypeId))
						{
							eShot.DateValue = (double)DtmMethodsBase.DoubleParse(erg[0]);
							eShot.Items[21] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, erg[1]);
							eShot.Items[8] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, ((CurveDataP3)eShot.GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3)).BereichseingrenzungEnd.ToString());
							eShot.MB_Start = ((CurveDataP3)eShot.GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3)).BereichseingrenzungStart;
						}
					}
				}
				// The echo list needs at least three fields, but only the second is stored, as
				// item 23.
				if(devData.Variables["ComparisonEchoData"] != null)
				{
					string strDataKomb = devData.Variables["ComparisonEchoData"].ValueStr;
					string [] erg = strDataKomb.Split('#');
					if(erg.Length >= 3)
						eShot.Items[23] = new EchoShotItem(EchoShot.EchoShotItems.EchosP3, erg[1]);
				}
				// The additional data is stored unsplit: Flex uses item 36, pulse and FMCW item
				// 27.
				if(devData.Variables["ComparisonEchoCurveAddData"] != null)
				{
					string echoCurveAddData = devData.Variables["ComparisonEchoCurveAddData"].ValueStr;

					if(P3Functions.IsFlex(context.DeviceTypeId))
						eShot.Items[36] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3, echoCurveAddData);

					if(P3Functions.IsPuls(context.DeviceTypeId))
						eShot.Items[27] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurve, echoCurveAddData);
					if(P3Functions.IsFmcw(context.DeviceTypeId))
						eShot.Items[27] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurve, echoCurveAddData);
				}
			}
			catch
			{
				// missing value
			}
			// Any exception while reading the variables leaves the shot partly filled. The three
			// try blocks are separate, so a failure in the curve still lets the table receive the
			// shot.
			try
			{
				// Sensor info is set before the shot.
				this.curve.SetSensorInfo(curve_GetSensorInfo());
				this.curve.SetEchoShot(eShot);
				this.curve.SetStartOptions();
			}
			catch
			{}
			try
			{
				echoDataPage1.NewEchoData(eShot);
			}
			catch
			{}
		}

		/// <summary>
		/// Write-only; the value goes straight to the curve's progress bar.
		/// </summary>
		public int Progress
		{
			set{curve.Progress = value;}
		}

		public override void Release()
		{
			// loadEchoData is only true when a manager was given, so manager is non-null on the
			// stop call. The stop is skipped when the device cannot be reached.
			bool requested = loadEchoData;
			if(!context.CommunicationPossible)
				requested = false;
			if(requested)
				manager.ComparisonCurveStop();
			base.Release ();
			// The curve is released after the base page.
			this.curve.Release();
		}

		/// <summary>
		/// Before AddInitialisation creates the curve, setters do nothing and getters return a
		/// default: null here, yellow and black for the colors below.
		/// </summary>
		public System.Drawing.Font Fnt
		{
			set
			{
				if(curve != null)
					curve.Font = value;
			}
			get
			{
				if(curve != null)
					return curve.Font;
				return null;
			}
		}
		public System.Drawing.Color BarColor
		{
			get
			{ 
				if(curve != null)	
					return curve.BarColor; 
				return System.Drawing.Color.Yellow;
			}
			set
			{
				if(curve != null)
					curve.BarColor = value;
			}
		}
		public System.Drawing.Color TextColor
		{
			set
			{
				if(curve != null)
					curve.TextColor = value;
			}
			get
			{
				if(curve != null)
					return curve.TextColor;
				return System.Drawing.Color.Black;
			}
		}

		/// <summary>
		/// Unlike the properties above, this has no null check, so it needs the curve to exist.
		/// </summary>
		public TextProvider Dictionary
		{
			set
			{
				this.dictionary = value;
				curve.Dictionary = dictionary;
			}
		}
		/// <summary>
		/// blendet Tbelle aus
		/// </summary>
		public void HideTable()
		{
			this.echoDataPage1.Visible = false;
			this.splitter1.Visible = false;
		}
		/// <summary>
		/// zeigt Tabelle an
		/// </summary>
		public void ShowTable()
		{
			this.echoDataPage1.Visible = true;
			this.splitter1.Visible = true;
		}
		/// <summary>
		/// The setter also stores the value, so the next resize restores it.
		/// </summary>
		public int SplitPositionBottom
		{
			get{return this.iSplitPosition;}
			set
			{
				this.iSplitPosition=value;
				this.splitter1.SplitPosition = value;
			}
		}

		#region EventHandler
		/// <summary>
		/// Selection is mirrored: a pick in the curve marks the row in the table, and the handler
		/// below does the reverse.
		/// </summary>
		private void curve_SelectedEchoDataIdNo(int iIdNo)
		{
			echoDataPage1.SetSelectedEchoDataIdNo(iIdNo);
		}
		private void echoDataPage1_SelectedEchoDataIdNo(int iIdNo)
		{
			curve.SetSelectedEchoDataIdNo(iIdNo);
		}

		/// <summary>
		/// Only the end of a drag is recorded as the position to restore.
		/// </summary>
		private void splitter1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.iSplitPosition = this.splitter1.SplitPosition;
		}

		/// <summary>
		/// Whatever shot number is passed in, it is replaced by "1". The result is whatever
		/// StartViewer returns.
		/// </summary>
		private bool curve_PrintDocument(System.Drawing.Bitmap img, string date, string filename, string shotNr, string[,] Echodata, string[,] StoerEchodata, string Note, PrintDetails details)
		{
			shotNr = "1";
			bool ret = false;
			Documentation documentation = new Documentation();
        
			documentation.SetEnv(devData, paramList, context, dictionary);
			documentation.ComparisonEchocurve(img, date, filename, shotNr, Echodata, StoerEchodata, Note, details);
			ret = documentation.StartViewer();
			return ret;
		}

		/// <summary>
		/// Fills the sensor header from device variables. Limits depend on type: Flex gets 0 dB and
		/// ±2500 mV. Pulse gets 150 dB when ElectronicsVariantPulsRadar is 3 and 130 otherwise, and
		/// any other device gets 150 dB.
		/// </summary>
		private EchoSensorInfo curve_GetSensorInfo()
		{
			EchoSensorInfo esi = null;
			esi = new EchoSensorInfo();
			esi.DeviceName = this.devData.GetVariable("DeviceName").ValueStr; ;
			esi.DeviceTypeNo = this.devData.GetVariable("SubDeviceType").ValueStr;
			esi.DtmVersion = TrendManagerBase.GetFormatedDtmVersion(context.DtmVersion);
			esi.SerialNumber = devData.GetVariable("Serialnumber").ValueStr;
			esi.Tag = this.devData.GetVariable("DeviceTag").ValueStr;

			esi.Version = EchoFileBase.CurrentFileVersionP3;

			if(P3Functions.IsFlex(context.DeviceTypeId))
			{
				esi.Max_dB = "0";
				esi.Max_mV = "2500";
				esi.Min_mV = "-2500";
			}
			else if(P3Functions.IsPuls(context.DeviceTypeId))
				esi.Max_dB = devData.GetVariable("ElectronicsVariantPulsRadar").ValueInt == 3 ? "150" : "130";
			else
				esi.Max_dB = "150";

			//DeviceVersionInfo
			DeviceVersionInfo devVersionInfo = new DeviceVersionInfo(devData.GetVariable("FirmwareVersion").ValueStr, true);
			esi.DeviceVersion = devVersionInfo.ToString();

			return esi;
		}
		/// <summary>
		/// Storing the settings in the manager lets InitializeEchoData restore them the next time a
		/// page is set up.
		/// </summary>
		private void curve_SetSettingsToManager(ViewerSettings vs)
		{
			if(manager != null)
				manager.SettingsOfViewer = vs;
		}


		private void curve_ShowEchoTable(bool show)
		{
			if(show)
				this.ShowTable();
			else
				this.HideTable();
		}


		#endregion
	}
}
