namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
  using System;
  using System.Drawing;
  using System.IO;
  using System.Collections;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Data;

  using ZALVAREN.EddDtmSuite.Runtime.GUI;
  using ZALVAREN.EddDtmSuite.Runtime.Text;
  using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
  
	/// <summary>
	/// Dieses Tab dient dazu eine graphische Anzeige der vorhandenen Linearisierungskurve zu
	/// ermoeglichen. Außerdem kann diese Linearisierungskurve auch direkt hier Groesse und
	/// Form beliebig veraendert werden.
	/// </summary>
	public class LinTabEditor : System.Windows.Forms.UserControl
	{
    public event TankEditBase.OnChangedEventHandler OnChanged;

		LinCurveDefinition	curve;					// Liste mit x/y - Paaren
		protected double	dMinValCol1 = 0;		// 0 %    -> untere Grenze der Spalte 0
		protected double	dMaxValCol1 = 100;		// 100 % -> obere Grenze der Spalte 0
		protected double	dMinValCol2 = 0;		// (Linearisierter 0 %)    -> untere Grenze der Spalte 1
		protected double	dMaxValCol2 = 100;		// (Linearisierter 100 %) -> obere Grenze der Spalte 1
		protected int		iMaxValues = 33;		// Maximal moegliche Anzahl Tabellenwerte
		protected double	dMinInputVal = double.MinValue;	// Mindestwert der Eingabe, für den Wert kann nicht der 
															// Wert angegeben werden, der der minimalen Voreinstellung
															// in der FDT-Umgebung entspricht.
															// (nur Überprüfung, LinCurveDefinition greift korrigierend ein)
		protected double	dMaxInputVal = double.MaxValue;	// Maximalwert der Eingabe,
															// ansonsten gilt das zu dMinInputVal gesagte
		protected bool		bShowAllValues = false;		// Mehr Einträge anzeigen (je nach MaxValues: 33, 36...)
		protected bool		bAllValuesEditable = false;	// Je nach dem sind bei 33 Werten in den ersten 
														// und letzen Zeilen alle Felder editierbar oder nicht.
		protected string	sFormat = "0.000";			// Zahlenformat; %-Einträge werden mit 3, mA mit 2 Nachkommastellen angezeigt
		protected bool		bNoRefresh = false;			// keinen Refresh starten

		DtmContext			context;

		private DataGridWithVertScrollBar dataGrid1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItemSeparator;
		private System.Windows.Forms.MenuItem menuItemDeleteLine;
		private System.Windows.Forms.MenuItem menuItemDeleteList;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.MenuItem menuItemLoad;
		protected bool bCorrectData = true;									// Sind die zuletzt eingegebenen Werte 
																			// korrekt ?  also kann weitergeblaettert
																			// werden?
		private System.Windows.Forms.RichTextBox rtMessages;
		private TextProvider dictionary;
		
    DataGridTableStyle	m_dgts;					/* private Controls der Table und	*/
											/* das Styles für die Table				*/
		
    private	int			m_iHiddenColumn;		/* welche Spalte wird gerade			*/
	  									/* versteckt, wenn nicht skaliert		*/
		private double		m_dSkalierungsfaktor;	/* Skalierung der Anzeige				*/
		private double		m_dOffset;				/* Offset  der Skalierung				*/
		private double		m_dOldValue;			/* wird gebraucht zum Berechnen der		*/
										/* 						Spalten							*/
		private System.Windows.Forms.MenuItem menuItemNew;
		private int[] iaErrorListRow;		// Tabellenzeilen mit Fehlern
		private int[] iaErrorListCol;		// Spalten mit Fehlern zu den Tabellenzeilen
		private string picturePath;			// Pfad zu den Grafi Files

		private System.Windows.Forms.MenuItem menuItemSeparator2;
		private System.Windows.Forms.MenuItem menuItemSeparator3;
		private System.Windows.Forms.MenuItem menuItemGetValue;
		private System.Windows.Forms.MenuItem menuItemSeparator4;
		private System.Windows.Forms.MenuItem menuItemScaledAiFb1;
		private System.Windows.Forms.MenuItem menuItemScaledAiFb2;
		private System.Windows.Forms.MenuItem menuItemScaledAiFb3;
		private System.Windows.Forms.MenuItem menuItemScaled;
		private System.ComponentModel.IContainer components;
		private Color selectionBackColor;

		private double	dAiFb1Skalierungsfaktor = 1;		// Skalierungsfaktor
		private double	dAiFb1Offset = 0;					// Offset des skalierten Faktors
		private double	dAiFb2Skalierungsfaktor = 1;		// Skalierungsfaktor
		private double	dAiFb2Offset = 0;					// Offset des skalierten Faktors
		private double	dAiFb3Skalierungsfaktor = 1;		// Skalierungsfaktor
		private double	dAiFb3Offset = 0;					// Offset des skalierten Faktors

		private int		iAiFb1ScalingUnit = 2;				// mA
		private int		iAiFb2ScalingUnit = 2;				// mA
		private int		iAiFb3ScalingUnit = 2;				// mA
		
		protected string	sCaptionCol1 = null;			// Optionale Überschrift, die anstelle von 
															//"%..." in der 1. Spalte der Tabelle
															// verwendet werden wird.

		protected string	sCaptionCol2 = null;			// Optionale Überschrift, die anstelle von 
															//"Lin %..." in der 2. Spalte der Tabelle
															// verwendet werden wird.
		protected string	sCaptionCol3 = null;			// Optionale Überschrift, die anstelle von 
															//"...", die wiederum durch den Text aus 
															// FDT's Datenbank "10" für "Skalierung"
															// belegt wird, anstelle von "..." in 
															// der 3. Spalte der Tabelle
															// verwendet werden wird.

		protected bool		m_bChangingEnabled;				// Darf eine neue Kurve per Einlesen gesetzt werden?
		protected string	m_sChangingEnabledMessage;		// Meldung (kommt vom anderen EDDL Wert)
		protected bool		bDynamicPercentValueValid;		// ist der Wert gültig
		protected string	sDynamicPercentValue = "50";	// prozentualen Eingangswert übernehmen

		/// <summary>
		/// Constructor
		/// Intialisierungen
		/// </summary>
		public LinTabEditor()
		{
			InitializeComponent();
			curve = new SimpleLinCurve();
			m_bChangingEnabled = true;
			bNoRefresh = false;
			bDynamicPercentValueValid = false;
			selectionBackColor = Color.FromArgb( 255, 255, 192);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
    {
			{
				this.dataGrid1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar();
				this.contextMenu1 = new System.Windows.Forms.ContextMenu();
				this.menuItemScaled = new System.Windows.Forms.MenuItem();
				this.menuItemScaledAiFb1 = new System.Windows.Forms.MenuItem();
				this.menuItemScaledAiFb2 = new System.Windows.Forms.MenuItem();
				this.menuItemScaledAiFb3 = new System.Windows.Forms.MenuItem();
				this.menuItemSeparator = new System.Windows.Forms.MenuItem();
				this.menuItemDeleteLine = new System.Windows.Forms.MenuItem();
				this.menuItemDeleteList = new System.Windows.Forms.MenuItem();
				this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
				this.menuItemNew = new System.Windows.Forms.MenuItem();
				this.menuItemSeparator3 = new System.Windows.Forms.MenuItem();
				this.menuItemSave = new System.Windows.Forms.MenuItem();
				this.menuItemLoad = new System.Windows.Forms.MenuItem();
				this.menuItemSeparator4 = new System.Windows.Forms.MenuItem();
				this.menuItemGetValue = new System.Windows.Forms.MenuItem();
				this.rtMessages = new System.Windows.Forms.RichTextBox();
				((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
				this.SuspendLayout();
				// 
				// dataGrid1
				// 
				this.dataGrid1.AllowSorting = false;
				this.dataGrid1.AllRowsCanBeEmpty = false;
				this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Bottom)));
				this.dataGrid1.CaptionBackColor = System.Drawing.SystemColors.Control;
				this.dataGrid1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				this.dataGrid1.CaptionForeColor = System.Drawing.SystemColors.ControlText;
				this.dataGrid1.CaptionText = "Linearisierungstabelle";
				this.dataGrid1.DataMember = "";
				this.dataGrid1.ErrorIcon = null;
				this.dataGrid1.ErrorListCol = new int[0];
				this.dataGrid1.ErrorListRow = new int[0];
				this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
				this.dataGrid1.Location = new System.Drawing.Point(0, 0);
				this.dataGrid1.MaxRowsAllowed = -1;
				this.dataGrid1.Name = "dataGrid1";
				this.dataGrid1.NotDeletableValueMax = 100;
				this.dataGrid1.NotDeletableValueMin = 0;
				this.dataGrid1.RowHeaderColNr = -1;
				this.dataGrid1.Size = new System.Drawing.Size(256, 176);
				this.dataGrid1.TabIndex = 0;
				this.dataGrid1.VerifyAndRefreshData += new DataGridWithVertScrollBar.VerifyAndRefreshDataEvent(this.dataGrid1_VerifyAndRefreshData);
				this.dataGrid1.ShowContextMenu += new DataGridWithVertScrollBar.ShowContextMenuEvent(this.dataGrid1_ShowContextMenu);
				this.dataGrid1.CurrentLineDeleting += new DataGridWithVertScrollBar.CurrentLineDeletingEvent(this.dataGrid1_CurrentLineDeleting);
				this.dataGrid1.DataTableCleared += new DataGridWithVertScrollBar.DataTableClearedEvent(this.dataGrid1_DataTableCleared);
				this.dataGrid1.CurrentLineDeleted += new DataGridWithVertScrollBar.CurrentLineDeletedEvent(this.dataGrid1_CurrentLineDeleted);
				this.dataGrid1.Click += new System.EventHandler(this.dataGrid1_Click);
				this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
				// 
				// contextMenu1
				// 
				this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                           this.menuItemScaled,
                                                                                           this.menuItemScaledAiFb1,
                                                                                           this.menuItemScaledAiFb2,
                                                                                           this.menuItemScaledAiFb3,
                                                                                           this.menuItemSeparator,
                                                                                           this.menuItemDeleteLine,
                                                                                           this.menuItemDeleteList,
                                                                                           this.menuItemSeparator2,
                                                                                           this.menuItemNew,
                                                                                           this.menuItemSeparator3,
                                                                                           this.menuItemSave,
                                                                                           this.menuItemLoad,
                                                                                           this.menuItemSeparator4,
                                                                                           this.menuItemGetValue});
				// 
				// menuItemScaled
				// 
				this.menuItemScaled.Index = 0;
				this.menuItemScaled.Text = "Skaliert";
				this.menuItemScaled.Click += new System.EventHandler(this.menuItemScaled_Click);
				// 
				// menuItemScaledAiFb1
				// 
				this.menuItemScaledAiFb1.Index = 1;
				this.menuItemScaledAiFb1.Text = "Skaliert AI FB1";
				this.menuItemScaledAiFb1.Visible = false;
				this.menuItemScaledAiFb1.Click += new System.EventHandler(this.menuItemScaledAiFb1_Click);
				// 
				// menuItemScaledAiFb2
				// 
				this.menuItemScaledAiFb2.Index = 2;
				this.menuItemScaledAiFb2.Text = "Skaliert AI FB2";
				this.menuItemScaledAiFb2.Visible = false;
				this.menuItemScaledAiFb2.Click += new System.EventHandler(this.menuItemScaledAiFb2_Click);
				// 
				// menuItemScaledAiFb3
				// 
				this.menuItemScaledAiFb3.Index = 3;
				this.menuItemScaledAiFb3.Text = "Skaliert AI FB3";
				this.menuItemScaledAiFb3.Visible = false;
				this.menuItemScaledAiFb3.Click += new System.EventHandler(this.menuItemScaledAiFb3_Click);
				// 
				// menuItemSeparator
				// 
				this.menuItemSeparator.Index = 4;
				this.menuItemSeparator.Text = "-";
				// 
				// menuItemDeleteLine
				// 
				this.menuItemDeleteLine.Index = 5;
				this.menuItemDeleteLine.Text = "Zeile Löschen";
				this.menuItemDeleteLine.Click += new System.EventHandler(this.menuItemDeleteLine_Click);
				// 
				// menuItemDeleteList
				// 
				this.menuItemDeleteList.Index = 6;
				this.menuItemDeleteList.Text = "Tabelle Löschen";
				this.menuItemDeleteList.Click += new System.EventHandler(this.menuItemDeleteList_Click);
				// 
				// menuItemSeparator2
				// 
				this.menuItemSeparator2.Index = 7;
				this.menuItemSeparator2.Text = "-";
				// 
				// menuItemNew
				// 
				this.menuItemNew.Index = 8;
				this.menuItemNew.Text = "Neu";
				this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
				// 
				// menuItemSeparator3
				// 
				this.menuItemSeparator3.Index = 9;
				this.menuItemSeparator3.Text = "-";
				// 
				// menuItemSave
				// 
				this.menuItemSave.Index = 10;
				this.menuItemSave.Text = "Tabelle Speichern";
				this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
				// 
				// menuItemLoad
				// 
				this.menuItemLoad.Index = 11;
				this.menuItemLoad.Text = "Tabelle Laden";
				this.menuItemLoad.Click += new System.EventHandler(this.menuItemLoad_Click);
				// 
				// menuItemSeparator4
				// 
				this.menuItemSeparator4.Index = 12;
				this.menuItemSeparator4.Text = "-";
				this.menuItemSeparator4.Visible = false;
				// 
				// menuItemGetValue
				// 
				this.menuItemGetValue.Enabled = false;
				this.menuItemGetValue.Index = 13;
				this.menuItemGetValue.Text = "Wert übernehmen";
				this.menuItemGetValue.Visible = false;
				this.menuItemGetValue.Click += new System.EventHandler(this.menuItemGetValue_Click);
				// 
				// rtMessages
				// 
				this.rtMessages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right)));
				this.rtMessages.BackColor = System.Drawing.Color.LightCoral;
				this.rtMessages.Location = new System.Drawing.Point(288, 40);
				this.rtMessages.Name = "rtMessages";
				this.rtMessages.ReadOnly = true;
				this.rtMessages.Size = new System.Drawing.Size(216, 72);
				this.rtMessages.TabIndex = 2;
				this.rtMessages.Text = "rtMessages";
				this.rtMessages.Visible = false;
				// 
				// LinTabEditor
				// 
				this.Controls.Add(this.rtMessages);
				this.Controls.Add(this.dataGrid1);
				this.Name = "LinTabEditor";
				this.Size = new System.Drawing.Size(512, 176);
				this.Click += new System.EventHandler(this.LinTabEditor_Click);
				this.Resize += new System.EventHandler(this.LinTabEditor_Resize);
				this.Load += new System.EventHandler(this.LinTabEditor_Load);
				((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
				this.ResumeLayout(false);

			}
		}
		#endregion

		/// <summary>
		/// liefert die aktuelle Linearisierungskurve
		/// </summary>
		/// <returns>aktuelle Linearisierungskurve</returns>
		public LinCurveDefinition GetData()
		{
			return curve;
		}

		/// <summary>
		/// Dies ist die alte Signatur, die immernoch aufgerufen wird. Der Aufruf wird 
		/// zum Vorgaenger weitergeleitet, wobei der Parameter AssiStep nicht verwendet wird.
		/// </summary>
		/// <param name="curve">aktuell bekannte Linearisierunsgkurve</param>
		/// <param name="step">Wird in diesem Control nicht verwendet.</param>
		/// <param name="picturePath">Pfad zu den Grafi-Files</param>
		/// <param name="dictionary"> TextProvider</param>
		public void Initialize(LinCurveDefinition curve, AssiStep step, string picturePath, TextProvider dictionary)
		{
			Initialize(curve, picturePath, dictionary);
		}

		/// <summary>
		/// Diese Methode initialisiert das Tab.
		/// Es wird die Tabelle des Tabs mit den aktuell bekannten Werten für die
		/// Linearisierung gefüllt. Die ebenso an dieser Stelle übergebene
		/// Linearisierungskurve wird zwischengespeichert und bei spaeterer Anfrage
		/// wieder zurueckgegeben. Der Text des Tabs und aller Elemente auf dem Tab
		/// erfolgt ebenfalls in dieser Methode.
		/// </summary>
		/// <param name="curve"> Linearisierungskurve</param>
		/// <param name="picturePath"> Pfad zu den Grafi-Files</param>
		/// <param name="dictionary"> TextProvider</param>
		public void Initialize(LinCurveDefinition curve, string picturePath, TextProvider dictionary)
		{
			this.curve = curve;
			this.dictionary = dictionary;
			this.picturePath = picturePath;

			rtMessages.Text = "";

			DataTable dtDataTable = new DataTable("LinTank");		/* Erzeuge Instanzen der Daten und 		*/
																/* erstmal der Spalten, dann erscheint	*/
			
			dtDataTable.Columns.Add("Percent", System.Type.GetType("System.Double"));			/* es leichterer nachzuvollziehen		*/
			dtDataTable.Columns.Add("LinearizedPercent", System.Type.GetType("System.Double"));	
			dtDataTable.Columns.Add("Scaled", System.Type.GetType("System.Double"));
			
      if (sCaptionCol1 != null)
        dtDataTable.Columns["Percent"].Caption = sCaptionCol1;
      else
        dtDataTable.Columns["Percent"].Caption = "%";
      if (sCaptionCol2 != null)
        dtDataTable.Columns["LinearizedPercent"].Caption = sCaptionCol2;
      else
        dtDataTable.Columns["LinearizedPercent"].Caption = "Lin %";
      if (sCaptionCol3 != null)
        dtDataTable.Columns["Scaled"].Caption = sCaptionCol3;
      else
	      dtDataTable.Columns["Scaled"].Caption = dictionary.Text("10");
      
			dtDataTable.Columns["Percent"].AllowDBNull = true;
			dtDataTable.Columns["LinearizedPercent"].AllowDBNull = true;
			dtDataTable.Columns["Scaled"].AllowDBNull = true;
			// The default view sorts by Percent, so the grid rows are shown in ascending x order.
			dtDataTable.DefaultView.Sort = "Percent";

			dtDataTable.RowChanged += new System.Data.DataRowChangeEventHandler(this.dtDataTable_RowChanged);
      
			m_dgts = new DataGridTableStyle();
			m_dgts.MappingName = "LinTank";
			int iColumns = dtDataTable.Columns.Count;

			dataGrid1.SelectionBackColor = selectionBackColor;

			for(int i = 0; i < iColumns; i++)
			{
				DataGridColoredTextBoxColumn dctbc = new DataGridColoredTextBoxColumn(new ZALVAREN.EddDtmSuite.Runtime.GUI.delegateGetColorRowCol(this.dataGrid1.MyGetColorRowCol),i, this.contextMenu1);
				dctbc.MappingName = dtDataTable.Columns[i].ColumnName;
				dctbc.NullText = "";
				// Each column gets half of the grid width left after the row header and a 22-pixel
				// margin. The scaled column is hidden below by giving it zero width.
				dctbc.Width = (this.dataGrid1.Width - this.dataGrid1.RowHeaderWidth - 22) / 2;
				dctbc.Alignment = HorizontalAlignment.Center;
				dctbc.Format = sFormat;
				m_dgts.GridColumnStyles.Add(dctbc);
			}	
			dataGrid1.DataSource = dtDataTable;
			dataGrid1.TableStyles.Add(m_dgts);
			m_dgts.GridColumnStyles[1].ReadOnly = false;
			m_dgts.GridColumnStyles[2].Width = 0;
			// A value of 2 means the scaled column is hidden. dtDataTable_RowChanged relies on
			// this to skip back-calculation.
			m_iHiddenColumn = 2;
			m_dSkalierungsfaktor = 1;
			m_dOffset = 0;
			dAiFb1Skalierungsfaktor = 1;
			dAiFb1Offset = 0;
			dAiFb2Skalierungsfaktor = 1;
			dAiFb2Offset = 0;
			dAiFb3Skalierungsfaktor = 1;
			dAiFb3Offset = 0;
			iaErrorListRow = new int[0];
			iaErrorListCol = new int[0];
			
			// Needs Context to be set before Initialize, because the icon path comes from
			// context.DtmPath.
			Icon img = new Icon(System.IO.Path.Combine(context.DtmPath, @"Bitmaps\tankedit\invalide value.ico"));
			img = new Icon(img, 16, 16);
			dataGrid1.ErrorIcon = img;
			
			fillTab();
			
			//set text
			this.menuItemDeleteLine.Text = dictionary.Text("dev_sId_2");
			this.menuItemDeleteList.Text = dictionary.Text("dev_sId_7");
			this.menuItemScaled.Text = dictionary.Text("10");
			this.menuItemNew.Text = dictionary.Text("112");
			this.menuItemSave.Text = dictionary.Text("5332");
			this.menuItemLoad.Text = dictionary.Text("5331");
			this.menuItemGetValue.Text = dictionary.Text("dev_sId_344");

			dataGrid1.CaptionText = dictionary.Text("4204");
			// The row limit is applied after fillTab, so the initial fill is not restricted by it.
			dataGrid1.MaxRowsAllowed = iMaxValues;
		} // Initialize

		public void SetFalseSignalText(bool bFalseSignal)
		{
			if (bFalseSignal)
			{
				this.menuItemDeleteLine.Text = dictionary.Text("dev_sId_125");
				this.menuItemDeleteList.Text = dictionary.Text("dev_sId_126");
				this.menuItemNew.Visible = false;
				this.menuItemSeparator3.Visible = false;
			}
			else
			{
				this.menuItemDeleteLine.Text = dictionary.Text("dev_sId_2");
				this.menuItemDeleteList.Text = dictionary.Text("dev_sId_7");
				this.menuItemNew.Visible = true;
				this.menuItemSeparator3.Visible = true;
			}
		}
		//************************************************
		/// <summary>
		/// gibt Bitmap der Kurve zurück
		/// </summary>
		/// <returns></returns>
		public Bitmap GetBitmap()
		{
      return new Bitmap(10, 10);
		}
		//************************************************
		/// <summary>
		/// gibt Bitmap der Kurve mit der gewünschten Größe zurück
		/// </summary>
		/// <param name="width"> Breite des Bitmaps</param>
		/// <param name="height">Höhe des Bitmaps</param>
		/// <returns></returns>
		public Bitmap GetBitmap(int width, int height)
		{
      return new Bitmap(width, height);
		}

		public string Highlight
		{
			get
			{ 
				return "";
			}
		}

		public string Label
		{
			get
			{ 
				return "";
			}
		}

		/// <summary>
		/// meldet die Veränderung an den Tankeditor
		/// </summary>
		private void SendOnChanged()
		{
			if( OnChanged != null )
				OnChanged( this );
		}



		/// <summary>
		/// Tabelle wird mit den aktuellen Kurvenwerten gefüllt
		/// </summary>
		private void fillTab()
		{
			DataTable dataTab;
			
			dataTab = dataGrid1.DataTableSource;
			if (curve != null)
			{
				// Suppresses the CurrentCellChanged handling and the checks while rows are
				// rebuilt, so half-filled tables are never validated or written back to the curve.
				bNoRefresh = true;
				if (curve is SimpleLinCurve)
				{
					(curve as SimpleLinCurve).ShowAllValues = bShowAllValues;

					dataTab.Clear(); // alte Tabelle löschen
					if (curve != null)
					{
						DataRow addRow;
						int curveNp = curve.Np;
						double skalierungsfaktor = this.getSkalierungsfaktor();
						double skalierungsOffset = getSkalierungsOffset();
						for(int i = 0; i < curveNp; i++)
						{
							addRow = dataTab.NewRow();
							addRow[0] = curve.Xp[i].ToString(sFormat);
							addRow[1] = curve.Yp[i].ToString(sFormat);
							// Column 1 holds a double even though a string was assigned, because
							// the DataTable converts to the column type. That conversion makes the
							// cast work.
							addRow[2] = ((double)addRow[1] * skalierungsfaktor + skalierungsOffset).ToString(sFormat);
							dataTab.Rows.Add(addRow);
						}
					}
					dataGrid1.ResizeColumns();
				} 
				
				bNoRefresh = false;
				
				// Runs the check and write-back once on the finished table, which the guard above
				// skipped.
				dataGrid1_CurrentCellChanged(this, null);
				
			}
		}

		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			if (bNoRefresh == false)
			{
				RefreshData();
				m_dgts.ReadOnly = false;
				if (dataGrid1.CurrentCell.ColumnNumber == 0)
				{
					// End-point rows are locked in column 0 unless AllValuesEditable is set.
					if (dataGrid1[dataGrid1.CurrentCell.RowNumber, 0].ToString() != "" && bAllValuesEditable == false)
						if (bShowAllValues)
						{
							(curve as SimpleLinCurve).ShowAllValues = true;
							// With all values shown, the padding rows repeat the maximum. The lock
							// therefore keys on the last curve point rather than on dMaxValCol1.
							if ((double)dataGrid1[dataGrid1.CurrentCell.RowNumber, 0] == dMinValCol1
								|| dataGrid1.CurrentCell.RowNumber == curve.Np - 1)
								m_dgts.ReadOnly = true;
						}
						else
							if ((double)dataGrid1[dataGrid1.CurrentCell.RowNumber, 0] == dMinValCol1
								|| (double)dataGrid1[dataGrid1.CurrentCell.RowNumber, 0] == dMaxValCol1)
								m_dgts.ReadOnly = true;
					// A cell listed as erroneous is always made editable again, even if it is an
					// end point, so the user can correct it.
					for(int i = 0;i < iaErrorListRow.Length; i++)
						if(iaErrorListCol.Length > i)
							if(iaErrorListRow[i] == dataGrid1.CurrentCell.RowNumber)
								if(iaErrorListCol[i] == dataGrid1.CurrentCell.ColumnNumber)
									m_dgts.ReadOnly = false;
				}
			}
		}
		

		/// <summary>
		/// Delegate: ändert einen Wert in der X-Spalte, dann muß der anhanging
		/// Wert in der Y-Spalte ebenfalls geändert werden.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dtDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			// Back-calculation only runs while the scaled column is visible, i.e. m_iHiddenColumn
			// is -1.
			if(m_iHiddenColumn == 2)
				return;
			if(e.Row[2] == System.DBNull.Value)
				return;
			double newValue = (double)e.Row[2];
			// Writing e.Row[1] raises RowChanged again. Because m_dOldValue already holds the new
			// value, that second call stops here instead of recursing.
			if(newValue != m_dOldValue)
			{
        m_dOldValue = newValue;
				double skalierungsfaktor = getSkalierungsfaktor();
				double skalierungsOffset = getSkalierungsOffset();
				// Inverts scaled = lin * factor + offset. Example: factor 0.16 and offset 4 turn a
				// scaled value of 12 into (12 - 4) / 0.16 = 50 %.
				e.Row[1] = (newValue - skalierungsOffset) / skalierungsfaktor;
			}
		}

		/// <summary>
		/// Contextmenüeingtrag Skalierung ändern (ein/aus)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemScaled_Click(object sender, System.EventArgs e)
		{
			bool bVisible = true;
			// XOR with true toggles the checked state.
			this.menuItemScaled.Checked = (this.menuItemScaled.Checked ^ bVisible);
			ScaledClicked(m_dSkalierungsfaktor, m_dOffset, this.menuItemScaled.Checked);
		}

		/// <summary>
		/// das ist momentan überhaupt nicht vorgesehen !!
		/// 
		/// Contextmenüeingtrag Skalierung ändern (ein/aus)
		/// </summary>
		private void menuItemScaledAiFb1_Click(object sender, System.EventArgs e)
		{
			bool bVisible = true;
			this.menuItemScaledAiFb1.Checked = (this.menuItemScaledAiFb1.Checked ^ bVisible);
			// Only one AI FB scaling can be checked at a time.
			this.menuItemScaledAiFb2.Checked = false;
			this.menuItemScaledAiFb3.Checked = false;
			ScaledClicked(dAiFb1Skalierungsfaktor, dAiFb1Offset, this.menuItemScaledAiFb1.Checked);
		} // Click


		/// <summary>
		/// das ist momentan überhaupt nicht vorgesehen !!
		/// 
		/// Contextmenüeingtrag Skalierung ändern (ein/aus)
		/// </summary>
		private void menuItemScaledAiFb2_Click(object sender, System.EventArgs e)
		{
			bool bVisible = true;
			this.menuItemScaledAiFb2.Checked = (this.menuItemScaledAiFb2.Checked ^ bVisible);
			this.menuItemScaledAiFb1.Checked = false;
			this.menuItemScaledAiFb3.Checked = false;
			ScaledClicked(dAiFb2Skalierungsfaktor, dAiFb2Offset, this.menuItemScaledAiFb2.Checked);
		} // Click


		/// <summary>
		/// das ist momentan überhaupt nicht vorgesehen !!
		/// 
		/// Contextmenüeingtrag Skalierung ändern (ein/aus)
		/// </summary>
		private void menuItemScaledAiFb3_Click(object sender, System.EventArgs e)
		{
			bool bVisible = true;
			this.menuItemScaledAiFb3.Checked = (this.menuItemScaledAiFb3.Checked ^ bVisible);
			this.menuItemScaledAiFb1.Checked = false;
			this.menuItemScaledAiFb2.Checked = false;
			ScaledClicked(dAiFb3Skalierungsfaktor, dAiFb3Offset, this.menuItemScaledAiFb3.Checked);
		} // Click


		/// <summary>
		/// Diese Methode führt die Skalierung durch. Nebeneffekte wenn Scalierung nicht verwendet wird 
		/// sind vergrößerte Spalten, die zu 50 % in der DataGrid angezeigt werden.
		/// </summary>
		/// <param name="dSkalierungsfaktor">, Skalierungsfaktor</param>
		/// <param name="dOffset">, Offset</param>
		/// <param name="bVisible">, sichtbar ja nein?</param>
		private void ScaledClicked(double dSkalierungsfaktor, double dOffset, bool bVisible)
		{
			DataTable dtDataTable;
			
			dtDataTable = dataGrid1.DataTableSource;
			
			// Leaves any current scaled view first: it clears column 2, hides it and restores two
			// equal columns. Switching between scalings then always starts from the unscaled
			// layout.
			if(m_dgts.GridColumnStyles[1].ReadOnly)
			{
				m_iHiddenColumn = 2;
				foreach(DataRow newRow in dtDataTable.Rows)
					newRow[2] = 0;

         m_dgts.GridColumnStyles[1].ReadOnly = false;
				m_dgts.GridColumnStyles[2].Width = 0;
				m_iHiddenColumn = 2;
				dtDataTable.Columns["LinearizedPercent"].AllowDBNull = true;
				dtDataTable.Columns["Scaled"].AllowDBNull = true;
				m_dgts.GridColumnStyles[0].Width = (this.dataGrid1.Width - this.dataGrid1.RowHeaderWidth - 22) / 2;
				m_dgts.GridColumnStyles[1].Width = (this.dataGrid1.Width - this.dataGrid1.RowHeaderWidth - 22) / 2;
			}
			
			// The scaled view locks column 1, so edits are made in column 2 and flow back to
			// column 1 through dtDataTable_RowChanged.
			if(bVisible)
			{
				foreach(DataRow newRow in dtDataTable.Rows)
					newRow[2] =	((double)newRow[1] * dSkalierungsfaktor + dOffset).ToString(sFormat);
	  
				m_dgts.GridColumnStyles[1].ReadOnly = true;
				m_iHiddenColumn = -1;
				dtDataTable.Columns["LinearizedPercent"].AllowDBNull = true;
				dtDataTable.Columns["Scaled"].AllowDBNull = true;
				// With three visible columns each gets a third of the width left after the row
				// header and a 22-pixel margin, compared with half that width in the two-column
				// layout.
				m_dgts.GridColumnStyles[0].Width = (this.dataGrid1.Width - this.dataGrid1.RowHeaderWidth - 22) / 3;
				m_dgts.GridColumnStyles[1].Width = (this.dataGrid1.Width - this.dataGrid1.RowHeaderWidth - 22) / 3;
				m_dgts.GridColumnStyles[2].Width = (this.dataGrid1.Width - this.dataGrid1.RowHeaderWidth - 22) / 3;
			}
			SendOnChanged();
		}

		/// <summary>
		/// Contextmenü: löscht die angewählte Zeile
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemDeleteLine_Click(object sender, System.EventArgs e)
		{
			dataGrid1.DeleteCurrentLine();
		}

		/// <summary>
		/// Contextmenü: löscht die gesamte Tabelle
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemDeleteList_Click(object sender, System.EventArgs e)
		{
			DataTable dataTab;
			dataTab = dataGrid1.DataTableSource;

			if (!m_bChangingEnabled)
			{
        // Same lock as for deleting a single line. Only after OK is the table cleared, and the
        // grid then raises DataTableCleared to rebuild the end-point rows.
        if(context.SpecificFunctionContext.FdtQuestionBox(
					m_sChangingEnabledMessage, MessageBoxButtons.OKCancel) == DialogResult.OK )
        {
          m_bChangingEnabled = true;
        }
        else
        {
          this.Focus();
          return;
        }
			}

			dataGrid1.ClearData();
			
		}

		/// <summary>
		/// Diese Methode überprüft auf Fehler, die der Nutzer bei der Bearbeitung 
		/// der Kurve begehen kann. Folgende Prüfungen werden hier durchgeführt: 
		/// Werte, die nicht dem Datentyp double entsprechen werden nicht akzeptiert
		/// und führen zum Aufruf der Fehlermeldung. Ebenso werden Werte die wirklich 
		/// null sind abgelehnt.
		/// x, y Wertepaare sind niemals doppelt vorhanden und dargestellt. Duplettes werden 
		/// nicht akzeptiert.
		/// Wenn ein Wert unterschritten, ein Wert zu hoch gewählt oder zu niedrig 
		/// gewählt wird, wird auch dieses mit einer Fehlermeldung quittiert.
		/// Hier werden keine Überlauf- o.ä. Fehler geprüft.
		/// 
		/// Anzeige von Fehlermeldung in rtMessages (rechts-oben)
		/// 
		/// </summary>
		/// <returns></returns>
		protected bool CheckDataGridToErrors()
		{
			bool returnvalue = true;
			
			try 
			{
				DataTable dtDataTable;
				StringCollection scMessages;
				string sMessage = "";
				int dataRowsCount;
				ArrayList alErrorListRow, alErrorListCol;
				double dMinCol1Value;
				double dMaxCol1Value;
                bool bCursorRowFound;
				
				dtDataTable = dataGrid1.DataTableSource;
				scMessages = new StringCollection();
				dataRowsCount = ((DataTable)dataGrid1.DataSource).Rows.Count;
				alErrorListRow = new ArrayList();
				alErrorListCol = new ArrayList();
				for(int row= 0;row < dataRowsCount; row++)
				{
				  if (dataGrid1[row, 0] == System.DBNull.Value || dataGrid1[row, 1] == System.DBNull.Value)
					{	
						if(dataGrid1[row, 0] == System.DBNull.Value)
						{
							alErrorListRow.Add(row);
							alErrorListCol.Add(0);
              // A blank message is added for each empty cell so that scMessages stays
              // index-parallel to the row and column error lists. The lookup by error index below
              // depends on that.
              scMessages.Add(" ");
						}
						if(dataGrid1[row, 1] == System.DBNull.Value)
						{
							alErrorListRow.Add(row);
							alErrorListCol.Add(1);
              scMessages.Add(" ");
						}
						returnvalue = false;
					}
					else
					{
						// Both values are rounded to 8 decimals so that the neighbour comparisons
						// below treat values differing only by floating-point noise as equal.
						dMinCol1Value = Math.Round((double)dataGrid1[row, 0],8);
						dMaxCol1Value = Math.Round((double)dataGrid1[row, 1],8);
						if(row < dataRowsCount - 1)
						{
							if (dataGrid1[row + 1, 0] != System.DBNull.Value)
							{
								// Equal x values in neighbouring rows count as duplicates. With
								// ShowAllValues the padding rows all hold dMaxValCol1, so repeats
								// of that value are allowed there.
								if(dMinCol1Value == Math.Round((double)dataGrid1[row+1, 0],8) &&
									 (bShowAllValues == false || dMinCol1Value != dMaxValCol1))
								{
									alErrorListRow.Add(row);
									alErrorListCol.Add(0);
			
									sMessage = dictionary.Text("dev_sId_4", ((double)dataGrid1[row, 0]).ToString(sFormat),
										(row + 1).ToString());
									returnvalue = false;
									scMessages.Add(sMessage);
								}
							}
						}
						if(row > 0)
						{
							if (dataGrid1[row - 1, 0] != System.DBNull.Value)
							{
								// Mirrors the check against the next row, so both rows of a
								// duplicate pair get marked.
								if(dMinCol1Value == Math.Round((double)dataGrid1[row - 1, 0],8) &&
									(bShowAllValues == false || dMinCol1Value != dMaxValCol1))
								{
									alErrorListRow.Add(row);
									alErrorListCol.Add(0);
			
									sMessage = dictionary.Text("dev_sId_4", ((double)dataGrid1[row, 0]).ToString(sFormat),
										(row + 1).ToString());
									returnvalue = false;
									scMessages.Add(sMessage);
								}
							}
						}
					    if(dMinCol1Value > dMaxValCol1 || dMinCol1Value < dMinValCol1)
					    {
						    alErrorListRow.Add(row);
						    alErrorListCol.Add(0);
			
						    sMessage = dictionary.Text("dev_sId_3", dMinCol1Value.ToString(sFormat), (row + 1).ToString() )
							    //"Wert %s in Zeile %s liegt nicht zwischen" 
								 + "\n" + dictionary.Text("8231") + " " + dMinValCol1.ToString(sFormat) + " " + dtDataTable.Columns[0].Caption
								 + "\n" + dictionary.Text("8232") + " " + dMaxValCol1.ToString(sFormat) + " " + dtDataTable.Columns[0].Caption;
						    returnvalue = false;
						    scMessages.Add(sMessage);
					    }
					    if(dMaxCol1Value > dMaxValCol2 || dMaxCol1Value < dMinValCol2)
					    {
						    alErrorListRow.Add(row);
						    alErrorListCol.Add(1);
			
						    sMessage = dictionary.Text("dev_sId_3", dMaxCol1Value.ToString(sFormat), (row + 1).ToString() )
							    //"Wert %s in Zeile %s liegt nicht zwischen" 
								 + "\n" + dictionary.Text("8231") + " " + dMinValCol2.ToString(sFormat) + " " + dtDataTable.Columns[1].Caption
								 + "\n" + dictionary.Text("8232") + " " + dMaxValCol2.ToString(sFormat) + " " + dtDataTable.Columns[1].Caption;
						    returnvalue = false;
						    scMessages.Add(sMessage);
					    }
					    // && binds tighter than ||. A value above dMaxInputVal is an error unless
					    // it equals dMaxValCol1, and a value below dMinInputVal is an error unless
					    // it equals dMinValCol1. The end points are therefore exempt from the
					    // input limits.
					    if(dMinCol1Value != dMaxValCol1 && dMinCol1Value > dMaxInputVal || dMinCol1Value != dMinValCol1 && dMinCol1Value < dMinInputVal)
					    {
						    alErrorListRow.Add(row);
						    alErrorListCol.Add(0);
			
						    sMessage = dictionary.Text("dev_sId_3", dMinCol1Value.ToString(sFormat), (row + 1).ToString() )
							    //"Wert %s in Zeile %s liegt nicht zwischen" 
								 + "\n" + dictionary.Text("8231") + " " + dMinInputVal.ToString(sFormat) + " " + dtDataTable.Columns[0].Caption
								 + "\n" + dictionary.Text("8232") + " " + dMaxInputVal.ToString(sFormat) + " " + dtDataTable.Columns[0].Caption;
						    returnvalue = false;
						    scMessages.Add(sMessage);
					    }
        }
				}
				if(dataRowsCount > iMaxValues)
				{
					sMessage = dictionary.Text("dev_sId_5", iMaxValues.ToString() );
						//"Es überschreiten zu viele Werte die maximale Anzahl von %i."
					returnvalue = false;
					scMessages.Add(sMessage);
				}
				iaErrorListRow = (int[])alErrorListRow.ToArray(typeof(int));
				iaErrorListCol = (int[])alErrorListCol.ToArray(typeof(int));
				
				bCursorRowFound = false;
				// When several errors fall on the cursor row, the last one wins. If the cursor row
				// has no error, the first message is shown.
				for(int i = 0; i < iaErrorListRow.Length; i++)
					if(dataGrid1.CurrentCell.RowNumber == iaErrorListRow[i])
					{
						sMessage = scMessages[i];	
						bCursorRowFound = true;
					}
				if(false == bCursorRowFound && scMessages.Count > 0)
					sMessage = scMessages[0];

				// Assigns the text only when it differs, which avoids needless redraws of the box.
				if(!rtMessages.Text.Equals(sMessage))
					rtMessages.Text = sMessage;
	      // Hides the box when only blank placeholder messages were selected, e.g. when the only
	      // errors are empty cells.
	      rtMessages.Visible = sMessage.Trim() != "";
			}
			catch (Exception)
			{
				returnvalue = false;
			}
			
			// CorrectData reports this result. Any exception while checking also counts as
			// incorrect data.
			bCorrectData = returnvalue;
			return returnvalue;
		}

		/// <summary>
		/// aktualisiert die Kruve mit den eingegebenen Werten
		/// </summary>
		protected void RefreshData()
		{
			RefreshData(false);
		}
		protected void RefreshData(bool bCalledFromEvent)
		{
			if (bNoRefresh == false)
			{
        try
        {
          bool bNoErrors;
          int i;
          SimpleLinCurve newCurve = new SimpleLinCurve();
				
          rtMessages.Text = "";
          bNoErrors = CheckDataGridToErrors();
          dataGrid1.ErrorListRow = iaErrorListRow;
          dataGrid1.ErrorListCol = iaErrorListCol;

          if (bNoErrors)
          {
            // Rows are read through the grid indexer in displayed order, so the new curve follows
            // the sorted view.
            for (i = 0; i < ((DataTable)dataGrid1.DataSource).Rows.Count; i++)
            {
              newCurve.Xp[i] = (double)dataGrid1[i, 0];
              newCurve.Yp[i] = (double)dataGrid1[i, 1];
              newCurve.SelectedIndex = dataGrid1.CurrentCell.RowNumber;
            }
            // The curve is replaced and listeners notified only when the check finds no errors.
            // Otherwise the last valid curve is kept.
            curve = newCurve;
            SendOnChanged();
          }
          // When called from the grid's own verify event, the grid is not refreshed from here.
          if (!bCalledFromEvent)
            dataGrid1.Refresh();
        }
        catch
        {
        }
			}
		}

		/// <summary>
		/// Load Event der Instanz 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LinTabEditor_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// setzt/liefert ob die Spalte mit skaliert werden soll
		/// </summary>
		public bool ScaledColumnAllowed
		{
			set
      {
        // Setting this property always hides the AI FB entries. Their own properties must
        // therefore be set after this one.
        this.menuItemScaled.Visible = value;
        this.menuItemSeparator.Visible = value;
        this.menuItemScaledAiFb1.Visible = false;
        this.menuItemScaledAiFb2.Visible = false;
        this.menuItemScaledAiFb3.Visible = false;
      }
			get{ return      this.menuItemScaled.Visible; }
		}
		public bool ScaledAiFb1ColumnAllowed
		{
			set
      {
        this.menuItemScaledAiFb1.Visible = value;
        this.menuItemSeparator.Visible = false;
        // The separator is shown when at least one AI FB entry is visible.
        this.menuItemSeparator.Visible = (this.menuItemScaledAiFb1.Visible ||
          this.menuItemScaledAiFb2.Visible || this.menuItemScaledAiFb3.Visible );
      }
			get { return this.menuItemScaledAiFb1.Visible; }
		} // ScaledAiFb1ColumnAllowed
		public bool ScaledAiFb2ColumnAllowed
		{
			set
      {
        this.menuItemScaledAiFb2.Visible = value;
        this.menuItemSeparator.Visible = false;
        this.menuItemSeparator.Visible = (this.menuItemScaledAiFb1.Visible ||
          this.menuItemScaledAiFb2.Visible || this.menuItemScaledAiFb3.Visible );
      }
			get { return this.menuItemScaledAiFb2.Visible; }
		} // ScaledAiFb2ColumnAllowed
		public bool ScaledAiFb3ColumnAllowed
		{
			set
      {
        this.menuItemScaledAiFb3.Visible = value;
        this.menuItemSeparator.Visible = false;
        this.menuItemSeparator.Visible = (this.menuItemScaledAiFb1.Visible ||
          this.menuItemScaledAiFb2.Visible || this.menuItemScaledAiFb3.Visible );
      }
			get { return this.menuItemScaledAiFb3.Visible; }
	  	} // ScaledAiFb3ColumnAllowed


		/// <summary>
		/// Contextmenü: speichert Tabelle
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
			if( !context.PrivateDialogEnabled )
			{
        context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));//"Die Operation wird von der anderen FDT-Anwendung nicht unterstützt."
				return;
			}

			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.ValidateNames = true;
			// No prompt from the dialog itself, because saveFileDialog_FileOk asks through the FDT
			// question box instead.
			saveFileDialog.OverwritePrompt = false;
			saveFileDialog.Filter = "Table (*.txt) | *.txt";
			saveFileDialog.AddExtension = true;
			saveFileDialog.DefaultExt = ".txt";
			saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog_FileOk);

			if(saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				FileInfo fileInfo = new FileInfo(saveFileDialog.FileName);
				FileStream fs = fileInfo.Create();
				StreamWriter sw = new StreamWriter(fs);
				double olddValue = double.MinValue;
					
				// Stops at the first x that is smaller than its predecessor. Unused trailing slots
				// hold 0 after a load, so they are not written.
				for(int i = 0; i < curve.Xp.Length; i++)
				{
					if (curve.Xp[i] < olddValue) // Endwerte von curve
					{
						i = curve.Xp.Length; // 0 in Datei, beenden!		
					}
					else 
					{
						// Each line holds x padded to 13 characters, a space and y, which the
						// loader splits into two fields.
						string line = curve.Xp[i].ToString(sFormat).PadRight(13,' ')+ " " + curve.Yp[i].ToString(sFormat);
						line.Replace(",", ".");
						sw.WriteLine(line);
						olddValue = curve.Xp[i];
					}
				}
				sw.Flush();
				sw.Close();
			}
		}

		/// <summary>
		/// Contextmenü: lädt Tabelle
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemLoad_Click(object sender, System.EventArgs e)
		{
			if( !context.PrivateDialogEnabled )
			{
				context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));//"Die Operation wird von der anderen FDT-Anwendung nicht unterstützt."
				return;
			}

			bool bNoErrors = true;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			
			openFileDialog.CheckPathExists = true;
			openFileDialog.ValidateNames = true;
			openFileDialog.Filter = "Table (*.txt) | *.txt";
			openFileDialog.AddExtension = true;
			openFileDialog.DefaultExt = ".txt";

			if(openFileDialog.ShowDialog() == DialogResult.OK)
			{
			
				try
				{
					FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
					FileStream fs = fileInfo.OpenRead();
					StreamReader sr = new StreamReader(fs);
					int iLineCount = 0;
					
					// The buffers have the same capacity as the curve. A file with more data lines
					// than that throws, and the catch below reports that the table could not be
					// opened.
					double[] arrdTankCurve = new double[curve.Xp.Length];
			        double[] arrdTankPressureCurve = new double[curve.Yp.Length];
          string sLine;
        
					for(sLine = sr.ReadLine(); sLine != null; sLine = sr.ReadLine())
					{
						// Semicolons and tabs become spaces. Runs of spaces are then collapsed to
						// one so that Split yields exactly the two number fields.
						sLine = sLine.Replace(";", " ");
						sLine = sLine.Replace("\t", " ");

            string tempLine = sLine.Replace("  ", " ");
            // Each Replace pass roughly halves a run of spaces, so the loop repeats until the line
            // stops changing.
            while(sLine != tempLine)
            {
				sLine = tempLine;
				tempLine = sLine.Replace("  ", " ");
            }
            sLine = tempLine.Trim();				
            
            if(sLine != "")
					  {
						// Lines starting with "*" are comments and are skipped.
						if (sLine.StartsWith("*")) //dies ist ein Kommentar
						   continue;
            string[] sLineField = sLine.Split(' ');
						// Any line without exactly two fields aborts the load and shows a message.
						// The curve then keeps its old points.
						if(sLineField.Length != 2)
						{
							rtMessages.Text = dictionary.Text("3337");
							rtMessages.Visible = true;
							bNoErrors = false;
							break;
						}
						else 
						{
							arrdTankCurve[iLineCount] = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(sLineField[0]);
							arrdTankPressureCurve[iLineCount] = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.DoubleParse(sLineField[1]);
							iLineCount++;
						}
					}
					}
					sr.Close();
					
					// Unused slots are padded with 0. This gives the descending x that marks the
					// end of the data when saving.
					for (int j = iLineCount ; j < curve.Xp.Length; j++)	// Eintraege mit 0 auffüllen
					{														// und eintragen
						arrdTankCurve[j] = 0;
						arrdTankPressureCurve[j] = 0;
					}

					if (bNoErrors == true)
					{
					  curve.Xp = arrdTankCurve;
					  curve.Yp = arrdTankPressureCurve;
					}

					// The table is rebuilt and checked even after a format error, which redisplays
					// the unchanged curve.
					fillTab();
					RefreshData();

				}
				catch(Exception)
				{
					if( context != null )
						context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("3341")); //"Tabelle konnte nicht geöffnet werden."
				}
			}
		}
		/// <summary>
		/// zum Setzen der Skalierung 
		/// </summary>
		/// <param name="d0Percent">Wert bei 0% </param>
		/// <param name="d100Percent">Wert bei 100%</param>
		public void SetScalingFactor(double d0Percent, double d100Percent)
		{
			DataTable dtDataTable;
			double dSkalierungsfaktor;
			
			dtDataTable = dataGrid1.DataTableSource;
			m_dOffset = d0Percent; 
			// The factor is the span per percent. Example: 4 at 0 % and 20 at 100 % give offset 4
			// and factor 0.16, so 50 % shows as 12.
			m_dSkalierungsfaktor = (d100Percent - d0Percent) / 100;
			dSkalierungsfaktor = m_dSkalierungsfaktor;
			
			// Column 1 is read-only exactly while the scaled view is active. Only then are the
			// column 2 values recomputed.
			if(m_dgts.GridColumnStyles[1].ReadOnly)
			{
				foreach(DataRow newRow in dtDataTable.Rows)
					newRow[2] =	((double) newRow[1] * dSkalierungsfaktor + m_dOffset).ToString(sFormat);
			}
		}
  
		/// <summary>
		/// Dieser Eventhandler reagiert auf Änderung der Größe der Instanz.
		/// Die DataGrid's Size wird an die Size der Instanz angepasst.
		/// an die Größe der DataGrid anpassen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LinTabEditor_Resize(object sender, System.EventArgs e)
		{
			int height = this.Height - dataGrid1.Top - 5; // 5 = Rand
			// Snaps the grid height down so that (height - 8) is a whole multiple of 17, i.e. a
			// whole number of rows. Example: a usable height of 100 gives (100 - 8) % 17 = 7, so
			// the grid gets 93.
			height -= (height - 8) % 17; // Fehler in DataGrid soll verhindert werden
			if (dataGrid1.Height != height)
				dataGrid1.Height = height;
		}

		/// <summary>
		/// Eventhandler: setzt die aktuelle Zelle auf die neue Zeile am Ende
		/// der Datentabelle.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemNew_Click(object sender, System.EventArgs e)
		{
      dataGrid1.CurrentCell = new DataGridCell(((DataTable) dataGrid1.DataSource).Rows.Count, 0);
		}
  
		/// <summary>
		/// setzt ordnet der DataGrid-Table je nach gewünschter Änderungseinheit
		/// die entsprechende Beschriftung (%, mA, mmH20, mbar ..) zu
		/// </summary>
		/// <param name="d0Percent"></param>
		/// <param name="d100Percent"></param>
		/// <param name="iScalingUnit"></param>
		public void SetScalingFactor(double d0Percent, double d100Percent, int iScalingUnit)
		{
			SetScalingFactor(d0Percent, d100Percent);
      DataTable dtDataTable = dataGrid1.DataTableSource;

			// Beschriftung anpassen
			UnitList units;
			// Without type data the unit table falls back to selection 2.
			if (context != null && context.TypeData != null)
				units = new UnitList(context.TypeData.UnitTableSelection);
			else
				units = new UnitList(2);
			string sUnit = units.Unit(iScalingUnit);
			// The caption becomes the scaling text followed by the unit in brackets.
			sCaptionCol3 = (dictionary.Text("10") + " [" + sUnit + "]").Trim();
      dtDataTable.Columns["Scaled"].Caption = sCaptionCol3;
			
			if(m_dgts.GridColumnStyles[1].ReadOnly)
			{
				foreach(DataRow newRow in dtDataTable.Rows)
					newRow[2] =	((double) newRow[1] * m_dSkalierungsfaktor + m_dOffset).ToString(sFormat);
			}
		} // SetScalingFactor


		/// <summary>
		/// setzt den Skalierungsfaktor und Einheit
		/// (die Werte werden an die Kommunikationsbibliothek übergeben)
		/// </summary>
		/// <param name="d0Percent"></param>
		/// <param name="d100Percent"></param>
		/// <param name="iScalingUnit"></param>
		public void SetAiFb1ScalingFactor(double d0Percent, double d100Percent, int iScalingUnit)
		{
			// These values only take effect through the AI FB menu entries, via
			// getSkalierungsfaktor and getSkalierungsOffset.
			dAiFb1Offset = d0Percent;
			dAiFb1Skalierungsfaktor = (d100Percent - d0Percent) / 100;
      iAiFb1ScalingUnit = iScalingUnit;
		} // SetAiFb1ScalingFactor
		public void SetAiFb2ScalingFactor(double d0Percent, double d100Percent, int iScalingUnit)
		{
			dAiFb2Offset = d0Percent;
			dAiFb2Skalierungsfaktor = (d100Percent - d0Percent) / 100;
      iAiFb2ScalingUnit = iScalingUnit;
		} // SetAiFb2ScalingFactor
		public void SetAiFb3ScalingFactor(double d0Percent, double d100Percent, int iScalingUnit)
		{
			dAiFb3Offset = d0Percent;
			dAiFb3Skalierungsfaktor = (d100Percent - d0Percent) / 100;
      iAiFb3ScalingUnit = iScalingUnit;
		} // SetAiFb3ScalingFactor
  
		/// <summary>
		/// Zuweisung des Contextes: (anderer) FDT-Flaschenhals=Brücke oder Kommunikationsbibliothek 
		/// </summary>
		public DtmContext Context
		{
		  set { context = value; }
		} // Context
    

		/// <summary>
		/// Zum setzen, ob die Spalte mit den skalierbaren Messwerten angezeigt wird.
		/// Setzen Anzeige der Spalte: ja: true, nein: false
		/// </summary>
		public bool ShowScaledColumn
		{
		  // Toggles only on a real change, because the click handler flips the state.
		  set	{if(this.menuItemScaled.Checked != value)
				   this.menuItemScaled_Click(this, null);}
			get { return this.menuItemScaled.Checked; }	
		} // ShowScaledColumn

    
		/// <summary>
		/// setzt/liefert das Zahlenformat der Tabellenwerte
		/// </summary>
		public string NumberFormat
		{
		  set { sFormat = value; }
		  get { return sFormat; }
		} // NumberFormat


		private void saveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(sender is SaveFileDialog)
			{
				SaveFileDialog sfDialog = sender as SaveFileDialog;
				string fileName = sfDialog.FileName;
				// An empty name keeps the dialog open. Answering No to the overwrite question does
				// the same.
				if(fileName == "")
					e.Cancel = true;
				else if(System.IO.File.Exists(fileName))
				{
          DialogResult dlgResult = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("dev_sId_120", fileName), MessageBoxButtons.YesNo); // "Die Datei {0} existiert bereits. Soll die vorhergehende Version überschrieben werden?"
					if(dlgResult == DialogResult.No)
						e.Cancel = true;
				}
			}
		}

    private void dataGrid1_ShowContextMenu(object sender, System.Drawing.Point pCurrentPosition)
    {
	    contextMenu1.Show(this, pCurrentPosition);
	  } // dataGrid1_ShowContextMenu

    
	private void dataGrid1_VerifyAndRefreshData(object sender)
	{
	  RefreshData(true);
	} // dataGrid1_VerifyAndRefreshData

    
	private void dataGrid1_CurrentLineDeleted(object sender, bool bDeleted)
	{
	  if (bDeleted && bShowAllValues)
	  {
		DataTable dataTab;

		dataTab = dataGrid1.DataTableSource;
        // Deleting a row under ShowAllValues appends one padding row at the maximum, so the table
        // stays filled to iMaxValues.
        if (dataTab.Rows.Count < iMaxValues)		// Zeilenanzahl auffüllen
		{
		  DataRow newRow = dataTab.NewRow();
		  newRow[0] = dMaxValCol1.ToString(sFormat); 
		  newRow[1] = dMaxValCol2.ToString(sFormat);
		  dataTab.Rows.Add(newRow);
		}
	  }
	} // dataGrid1_CurrentLineDeleted

    
	private bool dataGrid1_CurrentLineDeleting(object sender)
	{
	  bool bReturnValue = true;

	  // While changes are locked, the user must confirm the message. Confirming unlocks changes
	  // for the rest of the session, and cancelling returns false to veto the delete.
	  if (!m_bChangingEnabled)
	  {
        DialogResult dlgRes = context.SpecificFunctionContext.FdtQuestionBox(m_sChangingEnabledMessage, MessageBoxButtons.OKCancel);
        if( dlgRes == DialogResult.OK )
        {
          m_bChangingEnabled = true;
        }
        else
        {
          this.Focus();
          bReturnValue = false;
        }
	  }
	  return bReturnValue;
	} // dataGrid1_CurrentLineDeleting

    
	private void dataGrid1_DataTableCleared(object sender)
	{
	  DataTable dtDataTable;
	  DataRow addRow;
	  
	  dtDataTable = dataGrid1.DataTableSource;

	  double skalierungsfaktor = getSkalierungsfaktor();
	  double skalierungsOffset = getSkalierungsOffset();

	  // Aufbau neuer Datatabelle mit min und max Werten
	  addRow = dtDataTable.NewRow();
	  addRow["Percent"] = dMinValCol1;
	  addRow["LinearizedPercent"] = dMinValCol2;
	  // The scaled column uses the currently selected scaling, so a cleared table matches the
	  // active view.
	  addRow["Scaled"] = (dMinValCol2 * skalierungsfaktor + skalierungsOffset).ToString(sFormat);
      dtDataTable.Rows.Add(addRow);
	
	  addRow = dtDataTable.NewRow();
	  addRow["Percent"] = dMaxValCol1;
	  addRow["LinearizedPercent"] = dMaxValCol2;
	  addRow["Scaled"] = (dMaxValCol2 * skalierungsfaktor + skalierungsOffset).ToString(sFormat);
	  dtDataTable.Rows.Add(addRow);

	  if (bShowAllValues)
	  {
		// Starts at 2 because the minimum and maximum rows were already added. The rest are
		// padding rows at the maximum, up to iMaxValues in total.
		for (int i = 2; i < iMaxValues; i++)
		{
		  addRow = dtDataTable.NewRow();
		  addRow[0] = dMaxValCol1.ToString(sFormat);
		  addRow[1] = dMaxValCol2.ToString(sFormat);
		  addRow[2] = ((double) addRow[1] * skalierungsfaktor + skalierungsOffset).ToString(sFormat);
		  dtDataTable.Rows.Add(addRow);
		}
	  }
	} // dataGrid1_DataTableCleared


		/// <summary>
		/// liefert den Skalierungsfaktor der gewählten Skalierung
		/// </summary>
        /// <returns></returns>
	private double getSkalierungsfaktor()
	{
	  // When several entries are checked, the plain scaling takes precedence, then FB1, FB2 and
	  // FB3. With none checked, the factor is 1 and the offset is 0, so the value is shown
	  // unchanged.
	  double dSkalierungsfaktor = 1;
	  if (this.menuItemScaled.Checked)
		dSkalierungsfaktor = m_dSkalierungsfaktor;
	  else if (this.menuItemScaledAiFb1.Checked)
		dSkalierungsfaktor = dAiFb1Skalierungsfaktor;
	  else if (this.menuItemScaledAiFb2.Checked)
		dSkalierungsfaktor = dAiFb2Skalierungsfaktor;
	  else if (this.menuItemScaledAiFb3.Checked)
		dSkalierungsfaktor = dAiFb3Skalierungsfaktor;
	  return dSkalierungsfaktor;
	} // getSkalierungsfaktor

    
	private double getSkalierungsOffset()
	{
	  double dSkalierungsfaktor = 0;
	  if (this.menuItemScaled.Checked)
		dSkalierungsfaktor = m_dOffset;
	  else if (this.menuItemScaledAiFb1.Checked)
		dSkalierungsfaktor = dAiFb1Offset;
	  else if (this.menuItemScaledAiFb2.Checked)
		dSkalierungsfaktor = dAiFb2Offset;
	  else if (this.menuItemScaledAiFb3.Checked)
		dSkalierungsfaktor = dAiFb3Offset;
	  return dSkalierungsfaktor;
	} // getSkalierungsOffset


	private void dataGrid1_Click(object sender, System.EventArgs e)
	{

	}


	private void LinTabEditor_Click(object sender, System.EventArgs e)
	{

	}
		
	/// <summary>
	/// übernimmt den aktuellen %-Wert in eine neue Zeile der Tabelle
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void  menuItemGetValue_Click(object sender, System.EventArgs e)
	{
	  if (((DataTable) dataGrid1.DataSource).Rows.Count >= iMaxValues)
	  {
	  }
	  // Row index Count is the grid's new-row position, so the value is entered as an added row.
	  dataGrid1.CurrentCell = new DataGridCell(((DataTable) dataGrid1.DataSource).Rows.Count, 0);
	  int row = dataGrid1.CurrentCell.RowNumber;
	  int column = dataGrid1.CurrentCell.ColumnNumber;
	  // Writes the live value as text into column 0, then moves to column 1 for the linearized
	  // value.
	  dataGrid1[row, 0] = sDynamicPercentValue;
	  dataGrid1.CurrentCell = new DataGridCell(row, 1);
	}

    public bool CellSelected
    {
	  get {return dataGrid1.CellSelected;}
    } // CellSelected


    public bool ChangingEnabled
    {
	  set { m_bChangingEnabled = value;}
	  get { return m_bChangingEnabled;}
	} // ChangingEnabled


    public string ChangingEnabledMessage
    {
	  set { m_sChangingEnabledMessage = value; }
	  get { return m_sChangingEnabledMessage; }
	} // ChangingEnabledMessage

    
	/// <summary>
	/// Indikation für den Tankeditor, ob in der DataGrid-Tabelle Zahlenwerte sind, 
	/// die wert sind gespeichert zu werden, wenn der Tankeditor verlassen wird.
	/// Der Accessor wird häufig von außen abgefragt.
	/// </summary>
	public bool CorrectData
	{
	  get {return bCorrectData;}
	} // CorrectData


	/// <summary>
	/// liefert oder setzt minimalen Wert der Kurve des ersten y-Wertes == 0%
	/// </summary>
  public double MinValCol1
  {
	get{return dMinValCol1;}
	set
    {
	  dMinValCol1 = value;
	  // The grid refuses to delete rows holding this value, so the minimum end point stays in the
	  // table. MaxValCol1 does the same for the maximum.
	  dataGrid1.NotDeletableValueMin = value;
	}
  } // MinValCol1


	/// <summary>
	/// liefert oder setzt minimalen Wert der Kurve des zweiten y-Wertes == 0%
	/// </summary>
  public double MinValCol2
  {
	get{return dMinValCol2;}
	set{dMinValCol2 = value;}
  } // MinValCol2


	/// <summary>
	/// liefert oder setzt maximalen Wert der Kurve des ersten y-Wertes == 100%
	/// </summary>
  public double MaxValCol1
  {
	get{return dMaxValCol1;}
	set
    {
	  dMaxValCol1 = value;
	  dataGrid1.NotDeletableValueMax = value;
	}
  } // MaxValCol1


	/// <summary>
	/// liefert oder setzt maximalen Wert der Kurve des zweiten y-Wertes == 100%
	/// </summary>
  public double MaxValCol2
  {
	get{return dMaxValCol2;}
	set{dMaxValCol2 = value;}
  } // MaxValCol2


  public int MaxValues
  {
	get{return iMaxValues;}
	set{iMaxValues = value;}
  }


  public double MinInputVal
  {
	get{return dMinInputVal;}
	set{dMinInputVal = value;}
  }


  public double MaxInputVal
  {
	get{return dMaxInputVal;}
	set{dMaxInputVal = value;}
  }

  public String CaptionCol1
  {
	get{return sCaptionCol1;}
	set{sCaptionCol1 = value;}
  } // CaptionCol1

  public String CaptionCol2
  {
	get{return sCaptionCol2;}
	set{sCaptionCol2 = value;}
  } // CaptionCol2

  public String CaptionCol3
  {
	get{return sCaptionCol3;}
	set{sCaptionCol3 = value;}
  } // CaptionCol3

  public bool ShowAllValues
  {
	get{return bShowAllValues;}
	set{bShowAllValues = value;}
  }

  public bool AllValuesEditable
  {
    get{return bAllValuesEditable;}
    set{bAllValuesEditable = value;}
  }


  public string DynamicPercentValue
  {
	// ersetzt vorhandenen Wert mit zB "--,- %"
	get{return sDynamicPercentValue;}
	set
    {
	  sDynamicPercentValue = value;
	  // Wert prüfen: wenn --,- oder - oder null, den Wert ungültig machen
	  if ((sDynamicPercentValue == null) || (sDynamicPercentValue == "") 
		   || sDynamicPercentValue.StartsWith("--"))
		bDynamicPercentValueValid = false;
	  else
		bDynamicPercentValueValid = true;
	  menuItemGetValue.Enabled = bDynamicPercentValueValid;
	}
  } // DynamicPercentValue


  public bool ActivateGetOnlineValue
  {
	set 
	{
	  menuItemGetValue.Visible = value;
	  menuItemSeparator4.Visible = value;
	}
  } // ActivateGetOnlineValue


  public Color SelectionBackColor
  {
	get{return selectionBackColor;}
	set{selectionBackColor = value;}
  } // SelectionBackColor


  } // class LinTabEditor
}
