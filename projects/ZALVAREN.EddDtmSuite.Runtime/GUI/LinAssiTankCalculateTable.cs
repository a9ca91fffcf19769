/*
 * Shows a tank linearization table read-only in a grid, draws a graph of its percent points, and
 * lets the user change the scaling unit and the number of decimals for scaled values.
 * SetEnvironment has to run before AddInitialization. AddInitialization takes the LinTabManager
 * and mode from the navigator, builds the DataTable and column styles, fills both dropdowns and
 * calls ShowTable. ShowTable rebuilds every row from the manager's ScaledTable and PercentTable
 * and redraws the picture. Both dropdown handlers write the new setting into the manager and the
 * cached unit or format, then call ShowTable again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Zusammenfassende Beschreibung für LinAssiTankCalculateTable.
	/// </summary>
	public class LinAssiTankCalculateTable : ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase
	{
		private DataGridWithVertScrollBar dataGrid1;
		private System.Windows.Forms.DataGridTableStyle m_dgts;
		private System.Windows.Forms.PictureBox pictureBoxLtb;
		/// <summary>
		/// Shared linearization manager taken from the navigator; table rows, graph points and
		/// scaling settings are all read from it and written back to it.
		/// </summary>
		LinTabManager ltm;
		/// <summary>
		/// Set to true while ShowTable runs and restored to its earlier value afterwards, so a
		/// nested call leaves it set.
		/// </summary>
		bool bNoRefresh = false;
		/// <summary>
		/// These indices must match the order of Columns.Add in AddInitialization; the Id column
		/// (index 7) is addressed by name instead.
		/// </summary>
		int colVsX=0;
		int colVsY=1;
		int colDist=2;
		int colFh=3;
		int colAbglPc=4;
		int colLinPc=5;
		int colScaled=6;
		/// <summary>
		/// Copied from the navigator; ShowTable gives value 3 a special case.
		/// </summary>
		int LinearizationMode = 0;
		ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg;
		LinearizationNavigator navigator;
		ViewSettings viewSettings;
		ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgScalingUnit;
		ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgScalingfmt;
		string lengthUnit = "";
		/// <summary>
		/// .NET custom numeric format strings; the number of zeros after the point is the number of
		/// decimals shown.
		/// </summary>
		string lengthFmt = "0.00";
		string volumeUnit = "";
		string volumeFmt = "0.000";
		private System.Windows.Forms.Label lblNoteInfo;

		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only builds the controls; data appears after SetEnvironment and AddInitialization.
		/// </summary>
		public LinAssiTankCalculateTable()
		{
			InitializeComponent();
		}

		#region Vom Komponenten-Designer generierter Code
		
		/// <summary> 
		/// Die Dispose-Methode belässt die Klasse im nicht initialisierten Zustand.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.dataGrid1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar();
			this.pictureBoxLtb = new System.Windows.Forms.PictureBox();
			this.sgScalingUnit = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgScalingfmt = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.lblNoteInfo = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.AllRowsCanBeEmpty = false;
			this.dataGrid1.CaptionBackColor = System.Drawing.SystemColors.Control;
			this.dataGrid1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dataGrid1.CaptionForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.CaptionText = "Linearisierungstabelle";
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.ErrorIcon = null;
			this.dataGrid1.ErrorListCol = new int[0];
			this.dataGrid1.ErrorListRow = new int[0];
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(312, 16);
			this.dataGrid1.MaxRowsAllowed = -1;
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.NotDeletableValueMax = 0;
			this.dataGrid1.NotDeletableValueMin = 0;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.RowHeaderColNr = -1;
			this.dataGrid1.Size = new System.Drawing.Size(368, 208);
			this.dataGrid1.TabIndex = 1;
			// 
			// pictureBoxLtb
			// 
			this.pictureBoxLtb.Location = new System.Drawing.Point(390, 8);
			this.pictureBoxLtb.Name = "pictureBoxLtb";
			this.pictureBoxLtb.Size = new System.Drawing.Size(232, 184);
			this.pictureBoxLtb.TabIndex = 3;
			this.pictureBoxLtb.TabStop = false;
			// 
			// sgScalingUnit
			// 
			this.sgScalingUnit.CurrentValue = null;
			this.sgScalingUnit.CurrentValueId = -1;
			this.sgScalingUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgScalingUnit.HelpLink = null;
			this.sgScalingUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgScalingUnit.Label = "Skalierungseinheit";
			this.sgScalingUnit.Location = new System.Drawing.Point(16, 24);
			this.sgScalingUnit.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingUnit.MeasValueStatusSymbolInfo = "";
			this.sgScalingUnit.Name = "sgScalingUnit";
			this.sgScalingUnit.Size = new System.Drawing.Size(312, 24);
			this.sgScalingUnit.Sorted = false;
			this.sgScalingUnit.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgScalingUnit.TabIndex = 12;
			this.sgScalingUnit.ToolTip = null;
			this.sgScalingUnit.ToolTipStatus = null;
			this.sgScalingUnit.ValueChanged += new System.EventHandler(this.sgScalingUnit_ValueChanged);
			// 
			// sgScalingfmt
			// 
			this.sgScalingfmt.CurrentValue = null;
			this.sgScalingfmt.CurrentValueId = -1;
			this.sgScalingfmt.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgScalingfmt.HelpLink = null;
			this.sgScalingfmt.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgScalingfmt.Label = "Skalierungsformat";
			this.sgScalingfmt.Location = new System.Drawing.Point(16, 56);
			this.sgScalingfmt.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingfmt.MeasValueStatusSymbolInfo = "";
			this.sgScalingfmt.Name = "sgScalingfmt";
			this.sgScalingfmt.Size = new System.Drawing.Size(312, 24);
			this.sgScalingfmt.Sorted = false;
			this.sgScalingfmt.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgScalingfmt.TabIndex = 13;
			this.sgScalingfmt.ToolTip = null;
			this.sgScalingfmt.ToolTipStatus = null;
			this.sgScalingfmt.ValueChanged += new System.EventHandler(this.sgScalingfmt_ValueChanged);
			// 
			// lblNoteInfo
			// 
			this.lblNoteInfo.Location = new System.Drawing.Point(16, 112);
			this.lblNoteInfo.Name = "lblNoteInfo";
			this.lblNoteInfo.Size = new System.Drawing.Size(280, 104);
			this.lblNoteInfo.TabIndex = 14;
			this.lblNoteInfo.Text = "label1";
			// 
			// LinAssiTankCalculateTable
			// 
			this.Controls.Add(this.lblNoteInfo);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.sgScalingfmt);
			this.Controls.Add(this.sgScalingUnit);
			this.Name = "LinAssiTankCalculateTable";
			this.Size = new System.Drawing.Size(696, 240);
			this.Resize += new System.EventHandler(this.LinearizationAssistentTankTablePage2_Resize);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

        /// <summary>
        /// Only stores references; AddInitialization dereferences all three, so this must be called
        /// first.
        /// </summary>
        public void SetEnvironment(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg, LinearizationNavigator navigator, ZALVAREN.EddDtmSuite.Runtime.ViewSettings viewSettings)
		{
			this.arg = arg;
			this.navigator = navigator;
			this.viewSettings = viewSettings;
		}

		protected override void AddInitialization()
		{
			label = dictionary.Text("alex_sId_77"); // Linearisierungstabelle
			highlight = "adjustment";
			ltm = navigator.Ltm;
			LinearizationMode = navigator.LinearizationMode;

			ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions f = (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

			// Datentabelle erstellen
			ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitList ul = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitList(arg.Context.TypeData.UnitTableSelection);
			// Lengths use the device unit and volumes use the scaling unit; both are turned into
			// text for captions.
			lengthUnit = ul.Unit(arg.Variables.GetVariable(f.GetParNameDeviceUnit()).ValueInt);
			volumeUnit = ul.Unit(arg.Variables.GetVariable(f.GetParNameScalingUnit(arg)).ValueInt);
			// Decimals come from the device unit's format info, e.g. 3 gives "0.000".
			lengthFmt = "0." + "".PadRight(f.FormatInfoDeviceUnit(arg), '0');

			lblNoteInfo.Text = arg.Dictionary.Text("Alex_sId_130325_111033");
			sgScalingUnit.Label=arg.Dictionary.Text("alex_sId_259"); // Skalierungseinheit
			sgScalingfmt.Label=arg.Dictionary.Text("alex_sId_260"); // Skalierungsformat

			// Scaled and Y values use the manager's scaling format, e.g. 2 gives "0.00".
			volumeFmt = "0." + "".PadRight(ltm.ScalingFormat, '0');

			DataTable tt = new DataTable("LinTank");
			tt.Columns.Add("X",typeof(double));
			tt.Columns.Add("Y",typeof(double));
			tt.Columns.Add("Distance",typeof(double));
			tt.Columns.Add("FillHeight",typeof(double));
			tt.Columns.Add("AdjPercent",typeof(double));
			tt.Columns.Add("AdjLinPercent",typeof(double));
			tt.Columns.Add("Scaled",typeof(double));
			tt.Columns.Add("Id",typeof(int));
			string hlpStr = arg.Dictionary.Text("Alex_sId_130326_110816");
			tt.Columns["X"].Caption = hlpStr + "\n" + arg.Dictionary.Text("2003") + " [" + lengthUnit + "]";
			tt.Columns["Y"].Caption = hlpStr + "\n" + arg.Dictionary.Text("2610") + " [" + volumeUnit + "]";
			tt.Columns["Distance"].Caption = hlpStr + "\n" + arg.Dictionary.Text("8") + " [" + lengthUnit + "]";
			tt.Columns["FillHeight"].Caption = hlpStr + "\n" + arg.Dictionary.Text("2003") + " [" + lengthUnit + "]";	
			tt.Columns["AdjPercent"].Caption = hlpStr + "\n" + arg.Dictionary.Text("9") + " [%]";
			tt.Columns["AdjLinPercent"].Caption = hlpStr + "\n" + arg.Dictionary.Text("11") + " [%]";
			tt.Columns["Scaled"].Caption = hlpStr + "\n" + arg.Dictionary.Text("10") + " [" + volumeUnit + "]";
			tt.Columns["Id"].Caption = "ID";
			tt.Columns["X"].AllowDBNull=true;
			tt.Columns["Y"].AllowDBNull=true;
			tt.Columns["Distance"].AllowDBNull=true;
			tt.Columns["FillHeight"].AllowDBNull=true;
			// Only the two percent columns reject null, so every row must set them; ShowTable
			// always does.
			tt.Columns["AdjPercent"].AllowDBNull=false;
			tt.Columns["AdjLinPercent"].AllowDBNull=false;
			tt.Columns["Scaled"].AllowDBNull=true;
			tt.Columns["Id"].AllowDBNull=true;
			// The grid binds through the default view, so rows are shown largest X first whatever
			// order they were added in.
			tt.DefaultView.Sort="X DESC";

			// Data grid table start =======================================================================
			// Erst hinzufügen, wenn alle Columns erstellt wurden.
			m_dgts = new System.Windows.Forms.DataGridTableStyle();
			m_dgts.MappingName = "LinTank";
			int colCnt = tt.Columns.Count;
			dataGrid1.SelectionBackColor=viewSettings.TableSelectionBackColor;
			delegateGetColorRowCol del = new delegateGetColorRowCol( dataGrid1.MyGetColorRowCol );
			// Width is shared by seven columns after a 50 px margin, e.g. (368 - 35 - 50) / 7 =
			// 40, and capped at 100.
			int colWidth = (dataGrid1.Width - dataGrid1.RowHeaderWidth - 50) / 7;
			if (colWidth > 100)
				colWidth = 100;
			for (int i=0;i<colCnt;i++)
			{
				// Each column takes the grid's colour callback with its own index; Id gets no
				// format.
				DataGridColoredTextBoxColumn c = new DataGridColoredTextBoxColumn(del, i);
				c.MappingName=tt.Columns[i].ColumnName;
				c.NullText="";
				c.Width = colWidth;
				c.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
				if (i==colVsY)
					c.Format = volumeFmt;
				else if (i==colScaled )
					c.Format = volumeFmt;
				else if ((i==colVsX) || (i==colDist) || (i==colFh) )
					c.Format = lengthFmt;
				else if ((i==colAbglPc)|| (i==colLinPc))
					c.Format = "0.00";
				m_dgts.GridColumnStyles.Add(c);
			}
			// The style applies because its MappingName equals the table name "LinTank".
			dataGrid1.DataSource=tt;
			dataGrid1.TableStyles.Add(m_dgts);
			// Every column is also made read-only at the style level, in addition to the grid's
			// ReadOnly flag.
			m_dgts.GridColumnStyles[colVsX].ReadOnly=true;
			m_dgts.GridColumnStyles[colVsY].ReadOnly=true;
			m_dgts.GridColumnStyles[colDist].ReadOnly=true;
			m_dgts.GridColumnStyles[colFh].ReadOnly=true;
			m_dgts.GridColumnStyles[colAbglPc].ReadOnly=true;
			m_dgts.GridColumnStyles[colLinPc].ReadOnly=true;
			m_dgts.GridColumnStyles[colScaled].ReadOnly=true;
			m_dgts.GridColumnStyles["Id"].ReadOnly=true;
			// Data grid table end =======================================================================

			ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SelectionList liListScalingUnit = f.ScalingUnitsList(arg,2);	//All volume units
			foreach (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SelctionListItem l in liListScalingUnit.Items)
				sgScalingUnit.Add(l.NumValue,l.Label);
			// The unit is selected by its text, while the format is selected by its numeric id.
			sgScalingUnit.CurrentValue = volumeUnit;

			ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SelectionList format = f.SkalierungFormat();
			foreach (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SelctionListItem l in format.Items)
				sgScalingfmt.Add(l.NumValue, l.Label);
			sgScalingfmt.CurrentValueId = ltm.ScalingFormat;
			ShowTable(null);
			dataGrid1.Refresh();
			dataGrid1.CurrentRowIndex=0;
		} // AddInitialization()

		/// <summary>
		/// Builds the graph from the percent points. scale0 and scale100 place the adjusted empty
		/// and full distances as a percent of vessel height, counted from MaxDistance, e.g. (10 -
		/// 9) / 8 * 100 = 12.5. Any exception returns null.
		/// </summary>
		public override Bitmap GetBitmap()
		{
			double[] x = new double[ltm.PercentTable.Pts.Count];
			double[] y = new double[ltm.PercentTable.Pts.Count];
			for (int k=0;k<ltm.PercentTable.Pts.Count;k++)
			{
				x[k] = ltm.PercentTable.Pts[k].X;
				y[k] = ltm.PercentTable.Pts[k].Y;
			}
			Bitmap b;
			try
			{
				float scale0 = (ltm.MaxDistance - ltm.AdjDist0)/ltm.VesselH*100;
				float scale100 = (ltm.MaxDistance - ltm.AdjDist100)/ltm.VesselH*100;	
				string xAxis = "Lin %";
				string yAxis = "%";
				b = LintabGraphFlex80.GetBitmap(x, y, pictureBoxLtb.Width, pictureBoxLtb.Height, Color.White, true, scale0, scale100, yAxis, xAxis);
			}
			catch (Exception)
			{
				b = null;
			}
			return b;
		}

        /// <summary>
        /// Ignores the requested size and draws at the picture box size.
        /// </summary>
        public override Bitmap GetBitmap(int width, int height)
        {
            return GetBitmap();
        }

		/// <summary>
		/// Clears and refills every row. X and Y come straight from ScaledTable. The other columns
		/// are derived by the manager from the PercentTable X at the same index, so ScaledTable
		/// needs at least count points.
		/// </summary>
		private void ShowTable(object eventSender)
		{
			bool save = bNoRefresh;
			bNoRefresh = true;
			int count = ltm.PercentTable.Pts.Count;
			// With mode 3 and exactly two points whose second scaled Y is 0, only the first row is
			// shown.
			if ((count == 2) && (LinearizationMode == 3) && (ltm.ScaledTable.Pts[1].Y == 0.0))
			{ // Assistent: Taster mit unterbrochener Verbindung
				count = 1;
			}
			DataTable tt = dataGrid1.DataTableSource;
			tt.Clear();
			for (int i=0;i<count;i++)
			{
				DataRow rr = tt.NewRow();
				// Sekundär
				rr[colVsX]=ltm.ScaledTable.Pts[i].X;
				rr[colVsY]=ltm.ScaledTable.Pts[i].Y;
				// Primär
				float p = ltm.PercentTable.Pts[i].X;
				rr[colDist]=ltm.GetDisplayedDistance(p);
				rr[colFh]=ltm.GetDisplayedHeight(p);
				rr[colAbglPc]=ltm.GetDisplayedPercent(p) ;
				rr[colLinPc]=ltm.GetDisplayedLinPercent(p);
				rr[colScaled]=ltm.GetDisplayedScaled(p);
				rr["Id"]= i;
				tt.Rows.Add(rr);
			}
			string hlpStr = arg.Dictionary.Text("Alex_sId_130326_110816");
			// Rebuilt on each call because the scaling-unit handler changes volumeUnit and the
			// format handler changes volumeFmt.
			tt.Columns[colScaled].Caption = hlpStr + "\n" + arg.Dictionary.Text("10") + " [" + volumeUnit + "]";
			((DataGridColoredTextBoxColumn)m_dgts.GridColumnStyles[colScaled]).Format=volumeFmt;

			// A width of zero hides Id, X, Y and Distance. FillHeight, both percent columns and
			// Scaled stay visible.
			m_dgts.GridColumnStyles["Id"].Width=0;
			m_dgts.GridColumnStyles[colVsX].Width=0;
			m_dgts.GridColumnStyles[colVsY].Width=0;
			m_dgts.GridColumnStyles[colDist].Width=0;
			dataGrid1.ResizeColumns();
			ShowPicture();
			if (!save)
				bNoRefresh = false;
		} // End private void ShowTable()

		/// <summary>
		/// Same point arrays and scale math as GetBitmap, but the result goes into the picture box.
		/// On failure the image is cleared rather than left stale.
		/// </summary>
		private void ShowPicture()
		{
			double[] x = new double[ltm.PercentTable.Pts.Count];
			double[] y = new double[ltm.PercentTable.Pts.Count];
			for (int k=0;k<ltm.PercentTable.Pts.Count;k++)
			{
				x[k] = ltm.PercentTable.Pts[k].X;
				y[k] = ltm.PercentTable.Pts[k].Y;
			}
			try
			{
				float scale0 = (ltm.MaxDistance - ltm.AdjDist0)/ltm.VesselH*100;
				float scale100 = (ltm.MaxDistance - ltm.AdjDist100)/ltm.VesselH*100;	
				string xAxis = "Lin %";
				string yAxis = "%";
				pictureBoxLtb.Image = LintabGraphFlex80.GetBitmap(x,y,pictureBoxLtb.Width,pictureBoxLtb.Height,Color.White,true,scale0,scale100,yAxis,xAxis);
			}
			catch (Exception)
			{
				pictureBoxLtb.Image=null;
			}
		}

		private void LinearizationAssistentTankTablePage2_Resize(object sender, System.EventArgs e)
		{
			// The grid's Top offset is reused as the right margin, e.g. 696 - 312 - 16 = 368. The
			// height leaves 8 px below.
			dataGrid1.Width = this.Width - dataGrid1.Left - dataGrid1.Top;
			dataGrid1.Height = this.Height - dataGrid1.Top - 8;
		}

		private void sgScalingUnit_ValueChanged(object sender, System.EventArgs e)
		{
			int newScalingUnit = sgScalingUnit.CurrentValueId;
			ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitList ul = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitList(arg.Context.TypeData.UnitTableSelection);
			// Scale100 must be converted before ScalingUnit is overwritten, because the conversion
			// needs the old unit as its source.
			float hlpMax = (float)ul.ConvertUnit(ltm.Scale100, ltm.ScalingUnit, newScalingUnit);
			ltm.Scale100 = hlpMax;
			ltm.ScalingUnit = newScalingUnit;
			// Recomputes the scaled table in the new unit so ShowTable reads the converted values.
			ltm.CalculateToScaledTank();
			volumeUnit = ul.Unit(newScalingUnit);
			this.ShowTable(this);
		}

		private void sgScalingfmt_ValueChanged(object sender, System.EventArgs e)
		{
			// The selected id is the number of decimals, e.g. 3 gives "0.000"; it is also stored
			// in the manager.
			volumeFmt = "0." + "".PadRight(sgScalingfmt.CurrentValueId, '0');
			ltm.ScalingFormat = sgScalingfmt.CurrentValueId;
			this.ShowTable(this);
		}
	}
}
