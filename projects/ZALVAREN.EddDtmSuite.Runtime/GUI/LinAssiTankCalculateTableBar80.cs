/*
 * A tank linearization page that shows the points held by the navigator's LinTabManagerBar as a
 * read-only grid, next to a curve image, and lets the user change the scaling unit and the number
 * of decimals. SetEnvironment must run before AddInitialization, because AddInitialization reads
 * the navigator, the method argument and the view settings. AddInitialization reads units and
 * formats from device variables, builds the DataTable and column styles, fills both dropdowns,
 * then calls ShowTable. Each dropdown change writes into the shared LinTabManagerBar and calls
 * ShowTable again, which rebuilds the rows from it and redraws the picture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LinAssiTankCalculateTableBar80 : ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase
	{
		
		/// <summary>
		/// Column styles for the "LinTank" table; ShowTable later changes widths and the
		/// scaled-value format through this object.
		/// </summary>
		private System.Windows.Forms.DataGridTableStyle m_dgts;
		/// <summary>
		/// Shared linearization data taken from the navigator; it is null until AddInitialization
		/// runs, so ShowTable and GetBitmap need that call first.
		/// </summary>
		private LinTabManagerBar ltm;
		/// <summary>
		/// ShowTable sets this and restores it only to false, so a nested call never clears the
		/// flag set by an outer call.
		/// </summary>
		private bool bNoRefresh=false;
		
		private int LinearizationMode =0;
		
		private DtmMethodArgument arg;
		private LinearizationNavigatorBar80 navigator;
		private ZALVAREN.EddDtmSuite.Runtime.ViewSettings viewSettings;
		private DataGridWithVertScrollBar dataGrid1;
		private System.Windows.Forms.PictureBox pictureBoxLtb;
		private sgControls.sgDropdownList sgScalingUnit;
		private sgControls.sgDropdownList sgScalingfmt;
		private System.Windows.Forms.Label lblNoteInfo;
		
		/// <summary>
		/// These indexes must match the order of the dt.Columns.Add calls in AddInitialization (X,
		/// Y, Distance, FillHeight, AdjPercent, AdjLinPercent, Scaled); "Id" sits at index 7 and is
		/// reached by name.
		/// </summary>
		int colVsX=0;
		int colVsY=1;
		int colDist=2;
		int colFh=3;
		int colAbglPc=4;
		int colLinPc=5;
		int colScaled=6;
		
		/// <summary>
		/// Units are looked up in AddInitialization; each format is "0." followed by one zero per
		/// decimal, so 3 decimals gives "0.000".
		/// </summary>
		string lengthUnit="";
		string lengthFmt="0.00";
		string volumeUnit="";
		string volumeFmt="0.000";	
		
		private System.ComponentModel.Container components = null;
		
		public LinAssiTankCalculateTableBar80()
		{
			InitializeComponent();
			
		}

		// <summary>
 		// Clean up any resources being used.
 		// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.dataGrid1 = new DataGridWithVertScrollBar();
			this.pictureBoxLtb =new System.Windows.Forms.PictureBox();
			this.sgScalingUnit =new sgControls.sgDropdownList();
			this.sgScalingfmt =new sgControls.sgDropdownList();
			this.lblNoteInfo= new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.AllRowsCanBeEmpty = false;
			this.dataGrid1.CaptionBackColor = System.Drawing.SystemColors.Control;
			this.dataGrid1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
			this.dataGrid1.NotDeletableValueMax = 0D;
			this.dataGrid1.NotDeletableValueMin = 0D;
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
			this.sgScalingUnit.EditSize = sgControls.EditSize.Normal;
			this.sgScalingUnit.HelpLink = null;
			this.sgScalingUnit.Indent = sgControls.Indent.Left;
			this.sgScalingUnit.Label = "Skalierungseinheit";
			this.sgScalingUnit.Location = new System.Drawing.Point(16, 24);
			this.sgScalingUnit.MeasValueStatus = sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingUnit.MeasValueStatusSymbolInfo = "";
			this.sgScalingUnit.Name = "sgScalingUnit";
			this.sgScalingUnit.Size = new System.Drawing.Size(312, 24);
			this.sgScalingUnit.Sorted = false;
			this.sgScalingUnit.State = sgControls.State.Normal;
			this.sgScalingUnit.TabIndex = 12;
			this.sgScalingUnit.ToolTip = null;
			this.sgScalingUnit.ToolTipStatus = null;
			this.sgScalingUnit.ValueChanged += new System.EventHandler(this.sgScalingUnit_ValueChanged);
			// 
			// sgScalingfmt
			// 
			this.sgScalingfmt.CurrentValue = null;
			this.sgScalingfmt.CurrentValueId = -1;
			this.sgScalingfmt.EditSize = sgControls.EditSize.Normal;
			this.sgScalingfmt.HelpLink = null;
			this.sgScalingfmt.Indent = sgControls.Indent.Left;
			this.sgScalingfmt.Label = "Skalierungsformat";
			this.sgScalingfmt.Location = new System.Drawing.Point(16, 56);
			this.sgScalingfmt.MeasValueStatus = sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingfmt.MeasValueStatusSymbolInfo = "";
			this.sgScalingfmt.Name = "sgScalingfmt";
			this.sgScalingfmt.Size = new System.Drawing.Size(312, 24);
			this.sgScalingfmt.Sorted = false;
			this.sgScalingfmt.State = sgControls.State.Normal;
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

		public void SetEnvironment(DtmMethodArgument arg, LinearizationNavigatorBar80 navigator,ZALVAREN.EddDtmSuite.Runtime.ViewSettings viewSettings)
		{		
			this.arg = arg;
			this.navigator = navigator;
			this.viewSettings = viewSettings;
		}
		
		/// <summary>
		/// Uses the inherited label and highlight fields, casts the namespace's function set to
		/// P3BarFunctions (a cast error if it is another type), and gives volume columns the
		/// scaling unit and length columns the device unit.
		/// </summary>
		protected override void AddInitialization()
		{
			
			label = dictionary.Text("jdoe_sId_77");
			highlight="adjustment";
			
			ltm = navigator.Ltm;
			this.LinearizationMode = (int)this.navigator.LinearizationMode;
			
			DataTable dt;
			P3BarFunctions p3Functions;
			UnitList unitList;
			
			p3Functions = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			unitList = p3Functions.GetUnitList(arg);		
			
			lengthUnit= unitList.Unit(arg.Variables.GetVariable(p3Functions.GetParNameDeviceUnit()).ValueInt);
			volumeUnit = unitList.Unit(arg.Variables.GetVariable(p3Functions.GetParNameScalingUnit(arg)).ValueInt);
			lengthFmt = "0."+ new String('0',p3Functions.FormatInfoDeviceUnit(arg));
			
			lblNoteInfo.Text=arg.Dictionary.Text("Jdoe_sId_130325_111033"); 
			sgScalingUnit.Label=arg.Dictionary.Text("jdoe_sId_259");
			sgScalingfmt.Label=arg.Dictionary.Text("jdoe_sId_260");
			// Volume decimals come from the shared manager, so the format chosen earlier in
			// sgScalingfmt_ValueChanged is kept here.
			volumeFmt = "0."+ new String('0',ltm.ScalingFormat);
			
			dt = new DataTable("LinTank");
			dt.Columns.Add("X",typeof(double));
			dt.Columns.Add("Y",typeof(double));
			dt.Columns.Add("Distance",typeof(double));
			dt.Columns.Add("FillHeight",typeof(double));
		
			dt.Columns.Add("AdjPercent",typeof(double));
			dt.Columns.Add("AdjLinPercent",typeof(double));
			dt.Columns.Add("Scaled",typeof(double));
			dt.Columns.Add("Id",typeof(int));

			string colScaledCaption = arg.Dictionary.Text("Jdoe_sId_130326_110816");
		
			dt.Columns["X"].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("2003")+" ["+lengthUnit+"]";
			dt.Columns["Y"].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("2610")+" ["+volumeUnit	+"]";
			dt.Columns["Distance"].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("8")+" ["+lengthUnit+"]";
			dt.Columns["FillHeight"].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("2003")+" ["+lengthUnit+"]";
			dt.Columns["AdjPercent"].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("9")+" [%"+"]";
			dt.Columns["AdjLinPercent"].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("11")+" [%"+"]";
			dt.Columns["Scaled"].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("10")+" ["+volumeUnit+"]";

			dt.Columns["Id"].Caption="ID";

			// AdjPercent and AdjLinPercent reject DBNull; Distance is never filled by ShowTable
			// and so must allow it.
			dt.Columns["X"].AllowDBNull=true;
			dt.Columns["Y"].AllowDBNull=true;
			dt.Columns["Distance"].AllowDBNull=true;
			dt.Columns["FillHeight"].AllowDBNull=true;
			dt.Columns["AdjPercent"].AllowDBNull=false;
			dt.Columns["AdjLinPercent"].AllowDBNull=false;
			dt.Columns["Scaled"].AllowDBNull=true;
			dt.Columns["Id"].AllowDBNull=true;
			
			// The grid shows rows by descending X, whatever order ShowTable adds them in.
			dt.DefaultView.Sort= "X DESC";

			m_dgts = new DataGridTableStyle();
			m_dgts.MappingName = "LinTank";
			int numberOfColumns = dt.Columns.Count;
			 
			this.dataGrid1.SelectionBackColor = this.viewSettings.TableSelectionBackColor;
			delegateGetColorRowCol getColorRowCol = new delegateGetColorRowCol(this.dataGrid1.MyGetColorRowCol);
			// Each column gets an equal share of the grid width, at most 100; for example, width
			// 368 with a 35-pixel row header gives (368-35-50)/7 = 40.
			int newSize = (this.dataGrid1.Width - this.dataGrid1.RowHeaderWidth-50)/7;
			if(newSize>100) newSize=100;
			for(int k=0;k<numberOfColumns;k++)
			{
				DataGridColoredTextBoxColumn TextCol = new DataGridColoredTextBoxColumn(getColorRowCol,k);
				TextCol.MappingName = dt.Columns[k].ColumnName ;
				TextCol.NullText = "";
				TextCol.Width = newSize;
				TextCol.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
				if (k == this.colVsY) {
					TextCol.Format = this.volumeFmt;
				} else if(k == this.colScaled) {
					TextCol.Format = this.volumeFmt;
				} else if(k == this.colVsX || k == this.colDist || k == this.colFh) {
					TextCol.Format = this.lengthFmt;
				} else if(k == this.colAbglPc || k == this.colLinPc) {
					TextCol.Format = "0.00";
				}
				m_dgts.GridColumnStyles.Add(TextCol);
			}
			
			this.dataGrid1.DataSource=dt;
			this.dataGrid1.TableStyles.Add(m_dgts);
			
			m_dgts.GridColumnStyles[this.colVsX].ReadOnly= true;
			m_dgts.GridColumnStyles[this.colVsY].ReadOnly= true;
			m_dgts.GridColumnStyles[this.colDist].ReadOnly= true;
			m_dgts.GridColumnStyles[this.colFh].ReadOnly= true;
			m_dgts.GridColumnStyles[this.colAbglPc].ReadOnly= true;
			m_dgts.GridColumnStyles[this.colLinPc].ReadOnly= true;
			m_dgts.GridColumnStyles[this.colScaled].ReadOnly= true;
			m_dgts.GridColumnStyles["Id"].ReadOnly= true;
						
			SelectionList sl;
			SelectionList testList;		
			sl = p3Functions.ScalingUnitsList(arg,2);
			
			foreach (SelctionListItem listItem in sl.Items )
			{
				sgScalingUnit.Add(listItem.NumValue,listItem.Label);
			}
			sgScalingUnit.CurrentValue = volumeUnit;
			
		    testList=p3Functions.SkalierungFormat();
		   	foreach (SelctionListItem listItem in testList.Items )
			{
				sgScalingfmt.Add(listItem.NumValue,listItem.Label);
			}
			// Item ids in the format list are taken as decimal counts, matching how
			// sgScalingfmt_ValueChanged builds volumeFmt.
			sgScalingfmt.CurrentValueId = ltm.ScalingFormat;
			
			ShowTable(null);
			this.dataGrid1.Refresh();
			this.dataGrid1.CurrentRowIndex = 0;
		}
		
		/// <summary>
		/// Draws the same curve as ShowPicture at the picture box size, but returns it, or null if
		/// drawing throws.
		/// </summary>
		public override Bitmap GetBitmap()
		{
			int numberOfPoints = this.ltm.PercentTable.Pts.Count;
			
			double[] x_values = new double[numberOfPoints];
			double[] y_values=new double[numberOfPoints];
			
			for(int i=0; i < this.ltm.PercentTable.Pts.Count; i++){	
				x_values[i] = this.ltm.PercentTable.Pts[i].X;
				y_values[i] = this.ltm.PercentTable.Pts[i].Y;
			}
			
			float _relativeMaxBottom;
			float _relativeMaxTop;
			string _label;
			string _lengthUnit;
			try {
				// Adjustment points as a percent of vessel height; for example, 0.5 and 4.5 in a
				// 5-unit vessel give 10 and 90.
				_relativeMaxBottom = (this.ltm.Adj0FromVesselBottom/this.ltm.VesselH)*100;
				_relativeMaxTop =(this.ltm.Adj100FromVesselBottom/this.ltm.VesselH)*100;
				_label = "Lin %";
				_lengthUnit = "%";
				return LintabGraphFlex80.GetBitmap(x_values,y_values,this.pictureBoxLtb.Width, this.pictureBoxLtb.Height, Color.White,  true,_relativeMaxBottom,_relativeMaxTop, _lengthUnit,  _label);
				
				
			}
			catch(Exception) {
			}
			return null;
		}

		/// <summary>
		/// The requested size is ignored; the picture box size is always used.
		/// </summary>
		public override Bitmap GetBitmap(int width, int height)
		{
			return this.GetBitmap();
		}
		
		/// <summary>
		/// Rebuilds every row from the manager: X and Y from ScaledTable, and the visible values
		/// from the manager's GetDisplayed methods, using the matching PercentTable X.
		/// </summary>
		private void ShowTable(object eventSender)
		{
			bool oldNoRefresh = bNoRefresh;
			bNoRefresh = true;
			int numberOfPoints = this.ltm.PercentTable.Pts.Count;
			// In mode 3, a two-point table whose second scaled Y is 0 shows only its first row.
			if(numberOfPoints == 2 && LinearizationMode == 3 && ltm.ScaledTable.Pts[1].Y == 0 ) numberOfPoints = 1;
			DataTable _dt = this.dataGrid1.DataTableSource;
			_dt.Clear();
			for(int i= 0; i < numberOfPoints; i++){
				
				DataRow _newrow = _dt.NewRow();
				
				_newrow[this.colVsX] =(double)this.ltm.ScaledTable.Pts[i].X;
				_newrow[this.colVsY] = (double)this.ltm.ScaledTable.Pts[i].Y;
				float relativeScaled = this.ltm.PercentTable.Pts[i].X;
				_newrow[this.colFh] = (double)this.ltm.GetDisplayedHeight(relativeScaled);	
				_newrow[this.colAbglPc] = (double)this.ltm.GetDisplayedPercent(relativeScaled);
				_newrow[this.colLinPc] = (double)this.ltm.GetDisplayedLinPercent(relativeScaled);
				_newrow[this.colScaled] = (double)this.ltm.GetDisplayedScaled(relativeScaled);
				_newrow["Id"]=i;

				_dt.Rows.Add(_newrow);
			}
			string colScaledCaption = arg.Dictionary.Text("Jdoe_sId_130326_110816");
			// The caption and the scaled-column format are set again so that a new unit or decimal
			// count from the dropdowns shows up.
			_dt.Columns[this.colScaled].Caption = colScaledCaption+"\n"+arg.Dictionary.Text("10")+" ["+volumeUnit+"]";
			
			((DataGridColoredTextBoxColumn)m_dgts.GridColumnStyles[colScaled]).Format = this.volumeFmt;
			// A width of 0 hides Id, X, Y and Distance, leaving fill height, both percents and the
			// scaled value visible.
			m_dgts.GridColumnStyles["Id"].Width = 0;
			m_dgts.GridColumnStyles[this.colVsX].Width = 0;
			m_dgts.GridColumnStyles[this.colVsY].Width = 0;
			m_dgts.GridColumnStyles[this.colDist].Width = 0;
			
			this.dataGrid1.ResizeColumns();
			
			
			ShowPicture();
			if(!oldNoRefresh) bNoRefresh = false;
		}
		
		private void ShowPicture()
		{	
			// The picture uses PercentTable points for both axes; ShowTable's single-row cut in
			// mode 3 does not apply here.
			double[] x_values = new double[this.ltm.PercentTable.Pts.Count];
			double[] y_values=new double[this.ltm.PercentTable.Pts.Count];
			
			for(int i=0; i < this.ltm.PercentTable.Pts.Count; i++){	
				x_values[i] = this.ltm.PercentTable.Pts[i].X;
				y_values[i] = this.ltm.PercentTable.Pts[i].Y;
			}
			
			try{
				float relativeMaxBottom  = (this.ltm.Adj0FromVesselBottom/this.ltm.VesselH)*100;
				float relativeMaxTop  = (this.ltm.Adj100FromVesselBottom/this.ltm.VesselH)*100;
				string label = "Lin %";
				string lengthUnit="%";
				this.pictureBoxLtb.Image =  LintabGraphFlex80.GetBitmap(x_values,y_values,this.pictureBoxLtb.Width, this.pictureBoxLtb.Height, Color.White,  true,relativeMaxBottom,relativeMaxTop,lengthUnit,  label);				
			}
			catch(System.Exception) {
				this.pictureBoxLtb.Image = null;
			}

		}	
		
		private void LinearizationAssistentTankTablePage2_Resize(object sender, System.EventArgs e)
		{
			// The right margin equals the grid's top offset: a width of 696, left 312 and top 16
			// give 368.
			this.dataGrid1.Width = this.Width - this.dataGrid1.Left - this.dataGrid1.Top;
			this.dataGrid1.Height = this.Height - this.dataGrid1.Top - 8;
		}
		
		private void sgScalingUnit_ValueChanged(object sender, System.EventArgs e)
		{
			int _newunit = this.sgScalingUnit.CurrentValueId;
			DtmMethodsBase _p3Functions = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			UnitList unitList = _p3Functions.GetUnitList(arg);
			// Scale100 must be converted while ltm.ScalingUnit still holds the old unit, so the
			// unit is overwritten only after this step.
			float _newscale100 =  (float)unitList.ConvertUnit(ltm.Scale100,ltm.ScalingUnit,_newunit);	
			this.ltm.Scale100 = _newscale100;
			this.ltm.ScalingUnit = _newunit;
			// The scaled table is recomputed from the new scale before ShowTable reads
			// ScaledTable.
			this.ltm.CalculateToScaledTank();
			volumeUnit = unitList.Unit(_newunit);			
			ShowTable(this);	
			
		}
		
		private void sgScalingfmt_ValueChanged(object sender, System.EventArgs e)
		{
			// The selected id is the decimal count; storing it in the manager lets
			// AddInitialization restore it later.
			volumeFmt = "0."+ new String('0',sgScalingfmt.CurrentValueId);
			this.ltm.ScalingFormat = this.sgScalingfmt.CurrentValueId;
			this.ShowTable(this);
		}	
	}
}
