/*
 * Shows the echoes of one echo-curve shot in an EchoTable, above which sits a hidden header strip
 * with a date label and a progress bar. AddInitialisation reads the device's unit, maps it through
 * the unit tables and sets column headings that depend on the platform and, on P3, on the device
 * type. InitializeEchoData stores the manager and passes its current shot to NewEchoData, which
 * picks the echo list and the level and interface echo IDs to focus. Row selections travel both
 * ways between the table and the page's owner, and the Progress setter repaints the bar.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	public class EchoDataPage : SpecialPage
	{
		public delegate void SelectedEchoDataIdNoEvent(int iIdNo);
		public event SelectedEchoDataIdNoEvent SelectedEchoDataIdNo;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelDate;
		private System.Windows.Forms.Panel panelProgress;
		private EchoTable echoTable1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Percentage in the range 0 to 100, clamped by the Progress setter and read when the
		/// progress panel paints.
		/// </summary>
		private int                    progress;
		private EchoManager            manager;
		private EchodatenType          echoDaten;
		private EchosDataP3            echoDatenP3;
		/// <summary>
		/// Text drawn centred in the progress panel; NewEchoData sets it only when the shot is
		/// null.
		/// </summary>
		private string                 sShotNr;
		private int                    iUnitId;
		private System.Windows.Forms.Panel panel2;

		public EchoDataPage()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
        this.panel1 = new System.Windows.Forms.Panel();
        this.panel2 = new System.Windows.Forms.Panel();
        this.panelProgress = new System.Windows.Forms.Panel();
        this.labelDate = new System.Windows.Forms.Label();
        this.echoTable1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics.EchoTable();
        this.panel1.SuspendLayout();
        this.panel2.SuspendLayout();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.BackColor = System.Drawing.Color.White;
        this.panel1.Controls.Add(this.panel2);
        this.panel1.Controls.Add(this.labelDate);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
        this.panel1.Location = new System.Drawing.Point(0, 0);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(498, 42);
        this.panel1.TabIndex = 1;
        this.panel1.Visible = false;
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.panelProgress);
        this.panel2.Location = new System.Drawing.Point(95, 5);
        this.panel2.Name = "panel2";
        this.panel2.Size = new System.Drawing.Size(121, 21);
        this.panel2.TabIndex = 3;
        // 
        // panelProgress
        // 
        this.panelProgress.BackColor = System.Drawing.Color.Transparent;
        this.panelProgress.Location = new System.Drawing.Point(1, 1);
        this.panelProgress.Name = "panelProgress";
        this.panelProgress.Size = new System.Drawing.Size(119, 19);
        this.panelProgress.TabIndex = 2;
        this.panelProgress.Paint += new System.Windows.Forms.PaintEventHandler(this.panelProgress_Paint);
        // 
        // labelDate
        // 
        this.labelDate.BackColor = System.Drawing.Color.White;
        this.labelDate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        this.labelDate.Location = new System.Drawing.Point(5, 5);
        this.labelDate.Name = "labelDate";
        this.labelDate.Size = new System.Drawing.Size(85, 25);
        this.labelDate.TabIndex = 0;
        this.labelDate.Text = "10.10.07 12:33:00";
        this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // echoTable1
        // 
        this.echoTable1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.echoTable1.HighlitColor = System.Drawing.SystemColors.Window;
        this.echoTable1.Location = new System.Drawing.Point(0, 42);
        this.echoTable1.Name = "echoTable1";
        this.echoTable1.Size = new System.Drawing.Size(498, 354);
        this.echoTable1.TabIndex = 3;
        this.echoTable1.Unit = 0;
        this.echoTable1.SelectedEchoDataIdNo += new ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics.EchoTable.SelectedEchoDataIdNoEvent(this.echoTable1_SelectedEchoDataIdNo);
        // 
        // EchoDataPage
        // 
        this.BackColor = System.Drawing.Color.White;
        this.Controls.Add(this.echoTable1);
        this.Controls.Add(this.panel1);
        this.Name = "EchoDataPage";
        this.Size = new System.Drawing.Size(498, 396);
        this.panel1.ResumeLayout(false);
        this.panel2.ResumeLayout(false);
        this.ResumeLayout(false);

		}
		#endregion

		#region Init
		/// <summary>
		/// A failing unit read is swallowed, leaving iUnitId at its earlier value (0 at first). The
		/// value is then remapped to a HART unit when type data exists, and passed to the table.
		/// </summary>
		protected override bool AddInitialisation()
		{
			try
			{
				if (context.Plattform == "P3")
				{
					P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
					iUnitId = (devData.GetVariable(functions.GetParNameDeviceUnit()).ValueInt);
				}
				else 
				{
					iUnitId = devData.GetVariable("DeviceUnit").ValueInt;
				}
			}
			catch
			{
			}
			if (context != null && context.TypeData != null)
			{
                UnitList list = new UnitList(context.TypeData.UnitTableSelection);
                iUnitId = list.GetHartUnit(iUnitId);
			}
			// The unit name always comes from table selection 2, whatever the device's selection,
			// and is shown in brackets in the level headings.
			UnitList unitList = new UnitList(2);
			string strUnit = unitList.Unit(iUnitId);
			echoTable1.Unit = iUnitId;
			// P2, Flex and FMCW each get seven headings; any other P3 device gets eight, adding
			// the rxi quality column.
			if (context.Plattform == "P2")
			{
                echoTable1.SetHeadline(
					dictionary.Text("2709"),										// Shot no.
					dictionary.Text("2802")+" ["+strUnit+"]",						// total level
                    dictionary.Text("2706") + " [dB]",								// .db
					dictionary.Text("2804")+" ["+strUnit+"]",						// .total level
					dictionary.Text("2805")+" [%]",                                 // .%
                    dictionary.Text("2704") + " [dB]",								// Noise level
					dictionary.Text("2703") + " [dB]");								// Reference level
			}
			if (context.Plattform == "P3")
			{
				// Flex is tested first, so a type reported as both Flex and FMCW gets the Flex
				// headings.
				bool bIsFlex     = P3Functions.IsFlex(context.DeviceTypeId);
				bool bIsFmcw     = P3Functions.IsFmcw(context.DeviceTypeId);
                echoTable1.IsFlexP3 = bIsFlex;
                echoTable1.IsFmcw = bIsFmcw;

                if (bIsFlex) echoTable1.SetHeadline(
					dictionary.Text("2709"),				// Shot no.
					dictionary.Text("2802")+" ["+strUnit+"]",	// total level
					dictionary.Text("2706")+" [mV]",		// .input value
					dictionary.Text("2804")+" ["+strUnit+"]",	// .total level
					dictionary.Text("nora_sId_120426_144043") + " [mV]",	// .rxi value
					dictionary.Text("nora_sId_94") + " [%]",				// .rxi quality
					dictionary.Text("piet_sId_598") + " [%]");			// .Confidence measured value
				else if (bIsFmcw) echoTable1.SetHeadline(
					dictionary.Text("2709"),				// Shot no.
					dictionary.Text("2802")+" ["+strUnit+"]",	// total level
					dictionary.Text("2706") + " [dB]",		// .input value
					dictionary.Text("2804")+" ["+strUnit+"]",	// .total level
					dictionary.Text("nora_sId_368") + " [%]",			// .rxi %
					dictionary.Text("4654") + " [dB]",			// .rxi value
					dictionary.Text("piet_sId_598") + " [%]");			// .Confidence measured value
				else echoTable1.SetHeadline(
					dictionary.Text("2709"),				// Shot no.
					dictionary.Text("2802") + " [" + strUnit + "]",	// total level
					dictionary.Text("2706") + " [dB]",		// .input value
					dictionary.Text("2804") + " [" + strUnit + "]",	// .total level
					dictionary.Text("nora_sId_368") + " [%]",			// .rxi %
					dictionary.Text("4654") + " [dB]",			// .rxi value
					dictionary.Text("nora_sId_94") + " [%]",				// .rxi quality
					dictionary.Text("piet_sId_598") + " [%]");			// .Confidence measured value
			}
			echoTable1.HighlitColor = viewSettings.TreeColor;
			return true;
		}
		#endregion

		#region Echo Data
		public void InitializeEchoData(EchoManager manager)
		{
			this.manager = manager;
			if (manager != null) NewEchoData(manager.GetShot());
		}

		/// <summary>
		/// Both echo lists are cleared first, so a shot without the platform's item shows an empty
		/// table rather than old echoes. A focus ID of -1 means no echo is focused.
		/// </summary>
		public void NewEchoData(EchoShot newShot)
		{
			echoDaten    = null;
			echoDatenP3  = null;
			int iFocusLevel    = -1;
			int iFocusInterSurf= -1;
			if (newShot == null)
			{
				sShotNr              = "0 / 0";
				labelDate.Text       = "";
			}
			else
			{
				if (newShot.Items != null)
				{
					if (context.Plattform == "P2")
					{
						// The echo list is read from item 1 on P2 and item 23 on P3, and only when
						// that slot is filled.
						if (newShot.Items[1] != null) echoDaten = (EchodatenType)newShot.GetItemData(1);
					}
					if (context.Plattform == "P3")
					{
						if (newShot.Items[23] != null) echoDatenP3 = (EchosDataP3)newShot.GetItemData(23);
					}
					// -----------------------------------------------------------------------
					int iLevelEchoStatus        = (int)newShot.GetItemData(7);
					// Together with item 7, these items give default status and IDs that the
					// additional information below may replace.
					int iLevelEchoID            = (int)newShot.GetItemData(13);
					int iInterSurfEchoStatus    = (int)newShot.GetItemData(18);
					int iInterSurfEchoID        = (int)newShot.GetItemData(19);
					AdditionalInformationEchoCurveP3 additionalInfoEchoP3 = (AdditionalInformationEchoCurveP3)newShot.GetItemData(27);
					// The additional status is inverted: a stored 0 becomes 1, which marks the
					// echo as valid here. For example, LevelEchoStatus 0 with LevelEchoId 4
					// focuses echo 4.
					if (additionalInfoEchoP3 != null)
					{
						iLevelEchoStatus = additionalInfoEchoP3.LevelEchoStatus == 0 ? 1 : 0;
						iLevelEchoID     = additionalInfoEchoP3.LevelEchoId;
					}
					AdditionalInformationEchoCurveP3Flex additionalInfoEchoP3Flex =
						(AdditionalInformationEchoCurveP3Flex)newShot.GetItemData(36);
					// Applied after item 27, so the Flex data wins when both are present, and it
					// alone can change the interface echo.
					if (additionalInfoEchoP3Flex != null)
					{
						iLevelEchoStatus     = additionalInfoEchoP3Flex.EchoStatusGesamtfuellstand == 0 ? 1 : 0;
						iLevelEchoID         = additionalInfoEchoP3Flex.EchoIDGesamtfuellstand;
						if (additionalInfoEchoP3Flex.TrennschichtAktiv)
						{
							iInterSurfEchoStatus = additionalInfoEchoP3Flex.EchoStatusTrennschicht == 0 ? 1 : 0;
							iInterSurfEchoID     = additionalInfoEchoP3Flex.EchoIDTrennschicht;
						}
						else
						{
							// With no active interface layer, the status is 0, so the interface
							// focus becomes -1.
							iInterSurfEchoStatus = 0;
						}
					}
					if (iLevelEchoStatus == 1) iFocusLevel = iLevelEchoID;
					else iFocusLevel = -1;
					if (iInterSurfEchoStatus == 1) iFocusInterSurf = iInterSurfEchoID;
					else iFocusInterSurf = -1;
				}
			}
			// On any platform other than P2 or P3, the table is not updated.
			if (context.Plattform == "P2") echoTable1.ShowEchos(echoDaten,iFocusLevel,iFocusInterSurf);
			if (context.Plattform == "P3") echoTable1.ShowEchos(echoDatenP3,iFocusLevel,iFocusInterSurf);
		}
		#endregion

		#region Progress
		/// <summary>
		/// The bar width scales with progress using integer division: a clip width of 119 at 50
		/// percent fills 59 pixels. The text is drawn after the bar so it stays readable on top.
		/// </summary>
		private void panelProgress_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			string           strNr = sShotNr;
			// Center Strings
			StringFormat     sForCenter = new StringFormat();
			sForCenter.Alignment       = StringAlignment.Center;
			sForCenter.LineAlignment   = StringAlignment.Center;
			// progress
            if (progress > 0)
            {
                Rectangle recArea = new Rectangle(0, 0, (e.ClipRectangle.Size.Width * progress) / 100, e.ClipRectangle.Size.Height);
                Brush brushProgress = new SolidBrush(Color.Yellow);
                e.Graphics.FillRectangle(brushProgress, recArea);
            }
            // Text 
            if (strNr != "")
            {
                Brush brushText = new SolidBrush(this.ForeColor);
                e.Graphics.DrawString(strNr,
                    this.Font,
                    brushText,
                    new Rectangle(e.ClipRectangle.Location, e.ClipRectangle.Size),
                    sForCenter);
            }
		}
		#endregion

		#region Events
		/// <summary>
		/// Forwards a row selection made in the table to subscribers of this page, if there are
		/// any.
		/// </summary>
		private void echoTable1_SelectedEchoDataIdNo(int iIdNo)
		{
			if(SelectedEchoDataIdNo != null) SelectedEchoDataIdNo(iIdNo);
		}
		/// <summary>
		/// Works in the other direction, pushing a selection made elsewhere into the table.
		/// </summary>
		public void SetSelectedEchoDataIdNo(int iIdNo)
		{
			if (echoTable1 != null) echoTable1.SetSelectedEchoDataIdNo(iIdNo);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Write-only. Out-of-range values are clamped, so 150 becomes 100 and -5 becomes 0.
		/// Refresh then repaints the bar at once.
		/// </summary>
		public int Progress
		{
			set
			{
				if (value < 0) value = 0;
				if (value > 100) value = 100;
				progress = value;
				panelProgress.Refresh();
			}
		}
		#endregion

		public void ShowEchos(){}

	}
}
