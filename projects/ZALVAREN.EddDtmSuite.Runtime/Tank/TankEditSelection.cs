/*
 * Lets the user pick the tank shape and length unit from two dropdowns. AddInitialization fills
 * both lists and selects the inherited tank's current type and unit. Picking a type replaces the
 * shared tank object with a new definition of that shape and raises the change notification, while
 * picking a unit only rewrites the tank's Unit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Tank;



namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Summary description for TankEditSelection.
	/// </summary>
	public class TankEditSelection : TankEditBase
	{
		private sgDropdownList lstTyp;
		private sgDropdownList lstUnit;
		private sgNote sgNoteUnitInfo;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TankEditSelection()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.lstTyp = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.lstUnit = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.sgNoteUnitInfo = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.SuspendLayout();
            this.lstTyp.CurrentValue = null;
            this.lstTyp.CurrentValueId = -1;
            this.lstTyp.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.lstTyp.HelpLink = null;
            this.lstTyp.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.lstTyp.Label = "Tanktyp";
            this.lstTyp.Location = new System.Drawing.Point(6, 12);
            this.lstTyp.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.lstTyp.MeasValueStatusSymbolInfo = "";
            this.lstTyp.Name = "lstTyp";
            this.lstTyp.Size = new System.Drawing.Size(612, 24);
            this.lstTyp.Sorted = false;
            this.lstTyp.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.lstTyp.TabIndex = 0;
            this.lstTyp.ToolTip = null;
            this.lstTyp.ToolTipStatus = null;
            this.lstTyp.ValueChanged += new System.EventHandler(this.lstTyp_ValueChanged);
            this.lstUnit.CurrentValue = null;
            this.lstUnit.CurrentValueId = -1;
            this.lstUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.lstUnit.HelpLink = null;
            this.lstUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.lstUnit.Label = "Maßeinheit";
            this.lstUnit.Location = new System.Drawing.Point(6, 42);
            this.lstUnit.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.lstUnit.MeasValueStatusSymbolInfo = "";
            this.lstUnit.Name = "lstUnit";
            this.lstUnit.Size = new System.Drawing.Size(612, 24);
            this.lstUnit.Sorted = false;
            this.lstUnit.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.lstUnit.TabIndex = 1;
            this.lstUnit.ToolTip = null;
            this.lstUnit.ToolTipStatus = null;
            this.lstUnit.ValueChanged += new System.EventHandler(this.lstUnit_ValueChanged);
            this.sgNoteUnitInfo.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNoteUnitInfo.HelpLink = null;
            this.sgNoteUnitInfo.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgNoteUnitInfo.Label = "Zur Erfassung...";
            this.sgNoteUnitInfo.Location = new System.Drawing.Point(42, 84);
            this.sgNoteUnitInfo.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNoteUnitInfo.MeasValueStatusSymbolInfo = "";
            this.sgNoteUnitInfo.Name = "sgNoteUnitInfo";
            this.sgNoteUnitInfo.Size = new System.Drawing.Size(576, 66);
            this.sgNoteUnitInfo.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNoteUnitInfo.TabIndex = 2;
            this.sgNoteUnitInfo.ToolTip = null;
            this.sgNoteUnitInfo.ToolTipStatus = null;
            this.Controls.Add(this.sgNoteUnitInfo);
            this.Controls.Add(this.lstUnit);
            this.Controls.Add(this.lstTyp);
            this.Name = "TankEditSelection";
            this.ResumeLayout(false);
		}
		#endregion


		protected override void AddInitialization()
		{
			label = dictionary.Text("alex_sId_78");

			lstTyp.Label = dictionary.Text("4504");
			lstUnit.Label = dictionary.Text("2607");
			sgNoteUnitInfo.Label = dictionary.Text("Chris_sId_150114_075948");

			// Ids 1 to 4 are the values the switch in lstTyp_ValueChanged maps to shapes, and the
			// selection below is set from TankType cast to int, so the enum's numbers must match
			// these ids.
			lstTyp.Add(1, dictionary.Text("101550000"));
			lstTyp.Add(2, dictionary.Text("3004"));
			lstTyp.Add(3, dictionary.Text("1039"));
			lstTyp.Add(4, dictionary.Text("104950000"));
			lstTyp.CurrentValueId = (int)tank.TankType;

			lstUnit.Add(1, "m");
			lstUnit.Add(2, "mm");
			// With OnlySIUnitsAllowed only m and mm are offered.
			if(!OnlySIUnitsAllowed)
			{
				lstUnit.Add(3, "in");
				lstUnit.Add(4, "ft");
			}
			// Start at mm, take the tank's own unit if it has one, then write the selection back,
			// so a tank with an empty Unit ends up with mm.
			lstUnit.CurrentValue="mm";
			if((tank.Unit!=null)&&(tank.Unit!=""))
				lstUnit.CurrentValue=tank.Unit;
			tank.Unit = lstUnit.CurrentValue;
		}

		/// <summary>
		/// Returns a blank 10 by 10 bitmap; nothing is drawn for this page.
		/// </summary>
		public override System.Drawing.Bitmap GetBitmap()
		{
			Bitmap bmp;
			try
			{
				bmp = new Bitmap(10,10);
			}
			catch
			{
				return new Bitmap(10,10);
			}
			return bmp;
		}

		/// <summary>
		/// Lets the caller swap in another tank and resync the lists; an empty unit leaves the unit
		/// list unchanged.
		/// </summary>
		public void SelectionChanged(TankDefinitionBase t)
		{
			tank = t;
			lstTyp.CurrentValueId = (int) tank.TankType;
			if((tank.Unit!=null)&&(tank.Unit!=""))
				lstUnit.CurrentValue=tank.Unit;
		}

		/// <summary>
		/// Each choice starts a fresh definition, dropping the previous tank's dimensions; an id
		/// outside 1 to 4 keeps the current tank. The segmented tank gets three starter segments:
		/// box, pyramid, box. The unit is copied before SendOnChanged so listeners see it.
		/// </summary>
		private void lstTyp_ValueChanged(object sender, EventArgs e)
		{
			switch(lstTyp.CurrentValueId)
			{
				case 1:
					tank = new TankDefinitionSt();
					break;
				case 2:
					tank = new TankDefinitionLy();
					break;
				case 3:
					tank = new TankDefinitionSphere();
					break;
				case 4:
					tank = new TankDefinitionSegment();
					TankDefinitionSegment segment = this.tank as TankDefinitionSegment;
					segment.Items.Add(new TankSegmentBox(300,1000,400));
					segment.Items.Add(new TankSegmentPyramid(500, 1000, 400,400,400));
					segment.Items.Add(new TankSegmentBox(300,400,400));
					break;
				default:
					break;
			}
			tank.Unit = lstUnit.CurrentValue;
			SendOnChanged();
		}

		/// <summary>
		/// A unit change raises no change notification.
		/// </summary>
		private void lstUnit_ValueChanged(object sender, EventArgs e)
		{
			tank.Unit = lstUnit.CurrentValue;
		}
	
	}
}
