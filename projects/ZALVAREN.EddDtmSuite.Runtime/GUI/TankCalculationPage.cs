/*
 * Hosts one tank-editing control per step of a linearization wizard, redraws the tank pictures
 * whenever the edited tank changes, and on the "table" step turns the tank into a linearization
 * table kept on the navigator. initPage picks the edit control for the current step, wires its
 * change, action and validation events, and calls OnTankChanged, which copies the control's data
 * into navigator.tank and redraws both picture boxes. The toolbar and its drop-down menus send
 * segment edits to the segment editor, and open, save, export or print the tank. A file opened as
 * .tank XML or .def INI replaces the tank only while the selection control is showing. navigator,
 * editPage and pageControl are set in initPage, and every handler after it relies on them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class TankCalculationPage : AssistentPageBase
	{
		/// <summary>
		/// Shares the wizard's tank, current step, per-step validity and the calculated table (Ltm)
		/// with the other pages.
		/// </summary>
		LinearizationNavigator			navigator;
		private System.Windows.Forms.ToolBar	tools;
		private System.Windows.Forms.PictureBox picDetail;
		private System.Windows.Forms.PictureBox picTank;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set to "tank" in initPage and used as the default extension and filter pattern of both
		/// file dialogs.
		/// </summary>
		private string			tankFileExtension;
		/// <summary>
		/// Path of the last tank definition written through Save As; while null or empty, a plain
		/// Save falls back to Save As.
		/// </summary>
		private string			tankFile;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton	toolFile;
		private System.Windows.Forms.ContextMenu	contextMenuFile;
		private System.Windows.Forms.MenuItem menFileSave;
		private System.Windows.Forms.MenuItem menFileSaveAs;
		private System.Windows.Forms.OpenFileDialog openFile;
		private System.Windows.Forms.SaveFileDialog saveFile;
		private System.Windows.Forms.ContextMenu contextMenuInsert;
		private System.Windows.Forms.MenuItem menuInsCyl;
		private System.Windows.Forms.MenuItem menuInsBox;
		private System.Windows.Forms.MenuItem menuInsCone;
		private System.Windows.Forms.MenuItem menuInsPyr;
		private System.Windows.Forms.ToolBarButton toolInsertSeg;
		private System.Windows.Forms.ToolBarButton toolDeleteSeg;
		private System.Windows.Forms.ToolBarButton toolUpSeg;
		private System.Windows.Forms.ToolBarButton toolDownSeg;
		private System.Windows.Forms.ToolBarButton toolSepSeg;
		private System.Windows.Forms.ToolBarButton toolOpenFile;
		private System.Windows.Forms.ToolBarButton toolPrint;
		/// <summary>
		/// The same object as editPage, held as a Control for docking and for the "is
		/// TankEditSelection" checks in the loaders.
		/// </summary>
		Control						pageControl;
		IEditPage					editPage;
		public TankCalculationPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; it owns imageList1.
			if( disposing )
			{
				if (components != null) 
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TankCalculationPage));
			this.picDetail = new System.Windows.Forms.PictureBox();
			this.picTank = new System.Windows.Forms.PictureBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.tools = new System.Windows.Forms.ToolBar();
			this.toolOpenFile = new System.Windows.Forms.ToolBarButton();
			this.toolFile = new System.Windows.Forms.ToolBarButton();
			this.contextMenuFile = new System.Windows.Forms.ContextMenu();
			this.menFileSave = new System.Windows.Forms.MenuItem();
			this.menFileSaveAs = new System.Windows.Forms.MenuItem();
			this.toolSepSeg = new System.Windows.Forms.ToolBarButton();
			this.toolInsertSeg = new System.Windows.Forms.ToolBarButton();
			this.contextMenuInsert = new System.Windows.Forms.ContextMenu();
			this.menuInsCyl = new System.Windows.Forms.MenuItem();
			this.menuInsBox = new System.Windows.Forms.MenuItem();
			this.menuInsCone = new System.Windows.Forms.MenuItem();
			this.menuInsPyr = new System.Windows.Forms.MenuItem();
			this.toolDeleteSeg = new System.Windows.Forms.ToolBarButton();
			this.toolUpSeg = new System.Windows.Forms.ToolBarButton();
			this.toolDownSeg = new System.Windows.Forms.ToolBarButton();
			this.toolPrint = new System.Windows.Forms.ToolBarButton();
			this.panelPicture.SuspendLayout();
			this.SuspendLayout();
			// 
			// picDetail
			// 
			this.picDetail.BackColor = System.Drawing.Color.White;
			this.picDetail.Location = new System.Drawing.Point(8, 8);
			this.picDetail.Name = "picDetail";
			this.picDetail.Size = new System.Drawing.Size(300, 184);
			this.picDetail.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picDetail.TabIndex = 5;
			this.picDetail.TabStop = false;
			// 
			// picTank
			// 
			this.picTank.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.picTank.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.picTank.Location = new System.Drawing.Point(312, 8);
			this.picTank.Name = "picTank";
			this.picTank.Size = new System.Drawing.Size(272, 184);
			this.picTank.TabIndex = 6;
			this.picTank.TabStop = false;
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.picTank);
			this.panelPicture.Controls.Add(this.picDetail);
			this.panelPicture.Location = new System.Drawing.Point(0, 60);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.picDetail, 0);
			this.panelPicture.Controls.SetChildIndex(this.picTank, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Location = new System.Drawing.Point(0, 260);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 124);
			// 
			// panelHeader
			// 
			this.panelHeader.Location = new System.Drawing.Point(0, 28);
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// lblHdInfo
			// 
			this.lblHdInfo.Name = "lblHdInfo";
			// 
			// vvoProgressBar1
			// 
			this.vvoProgressBar1.Name = "vvoProgressBar1";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tools
			// 
			this.tools.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					 this.toolOpenFile,
																					 this.toolPrint,
																					 this.toolFile,
																					 this.toolSepSeg,
																					 this.toolInsertSeg,
																					 this.toolDeleteSeg,
																					 this.toolUpSeg,
																					 this.toolDownSeg});
			this.tools.ButtonSize = new System.Drawing.Size(20, 20);
			this.tools.DropDownArrows = true;
			this.tools.ImageList = this.imageList1;
			this.tools.Location = new System.Drawing.Point(0, 0);
			this.tools.Name = "tools";
			this.tools.ShowToolTips = true;
			this.tools.Size = new System.Drawing.Size(592, 28);
			this.tools.TabIndex = 0;
			this.tools.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tools_ButtonClick);
			// 
			// toolOpenFile
			// 
			this.toolOpenFile.ImageIndex = 6;
			this.toolOpenFile.Tag = "openFile";
			// 
			// toolFile
			// 
			this.toolFile.DropDownMenu = this.contextMenuFile;
			this.toolFile.ImageIndex = 0;
			this.toolFile.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolFile.Tag = "file";
			this.toolFile.ToolTipText = "Datei";
			// 
			// contextMenuFile
			// 
			this.contextMenuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menFileSave,
																							this.menFileSaveAs});
			// 
			// menFileSave
			// 
			this.menFileSave.Index = 0;
			this.menFileSave.Text = "Speichern";
			this.menFileSave.Click += new System.EventHandler(this.menFileSave_Click);
			// 
			// menFileSaveAs
			// 
			this.menFileSaveAs.Index = 1;
			this.menFileSaveAs.Text = "Speichern unter ...";
			this.menFileSaveAs.Click += new System.EventHandler(this.menFileSaveAs_Click);
			// 
			// toolSepSeg
			// 
			this.toolSepSeg.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolInsertSeg
			// 
			this.toolInsertSeg.DropDownMenu = this.contextMenuInsert;
			this.toolInsertSeg.ImageIndex = 2;
			this.toolInsertSeg.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolInsertSeg.Tag = "segInsert";
			this.toolInsertSeg.ToolTipText = "Segment hinzufügen";
			// 
			// contextMenuInsert
			// 
			this.contextMenuInsert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.menuInsCyl,
																							  this.menuInsBox,
																							  this.menuInsCone,
																							  this.menuInsPyr});
			// 
			// menuInsCyl
			// 
			this.menuInsCyl.Index = 0;
			this.menuInsCyl.Text = "Zylinder";
			this.menuInsCyl.Click += new System.EventHandler(this.menuInsCyl_Click);
			// 
			// menuInsBox
			// 
			this.menuInsBox.Index = 1;
			this.menuInsBox.Text = "Quader";
			this.menuInsBox.Click += new System.EventHandler(this.menuInsBox_Click);
			// 
			// menuInsCone
			// 
			this.menuInsCone.Index = 2;
			this.menuInsCone.Text = "Kegel";
			this.menuInsCone.Click += new System.EventHandler(this.menuInsCone_Click);
			// 
			// menuInsPyr
			// 
			this.menuInsPyr.Index = 3;
			this.menuInsPyr.Text = "Pyramide";
			this.menuInsPyr.Click += new System.EventHandler(this.menuInsPyr_Click);
			// 
			// toolDeleteSeg
			// 
			this.toolDeleteSeg.ImageIndex = 3;
			this.toolDeleteSeg.Tag = "segDelete";
			this.toolDeleteSeg.ToolTipText = "Segment Löschen";
			// 
			// toolUpSeg
			// 
			this.toolUpSeg.ImageIndex = 5;
			this.toolUpSeg.Tag = "segUp";
			this.toolUpSeg.ToolTipText = "Segment nach oben verschieben";
			// 
			// toolDownSeg
			// 
			this.toolDownSeg.ImageIndex = 4;
			this.toolDownSeg.Tag = "segDown";
			this.toolDownSeg.ToolTipText = "Segment nach unten verschieben";
			// 
			// toolPrint
			// 
			this.toolPrint.ImageIndex = 7;
			this.toolPrint.Tag = "print";
			// 
			// TankCalculationPage
			// 
			this.Controls.Add(this.tools);
			this.Name = "TankCalculationPage";
			this.Controls.SetChildIndex(this.tools, 0);
			this.Controls.SetChildIndex(this.panelHeader, 0);
			this.Controls.SetChildIndex(this.panelPicture, 0);
			this.Controls.SetChildIndex(this.panelEdit, 0);
			this.panelPicture.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region initPage
		/// <summary>
		/// Puts the tank editor page of the current step into the edit panel: the tank selection,
		/// the centre part or sphere, an end cap, the segments, and on the "table" step the
		/// linearisation table calculated from the tank.
		/// </summary>
		protected override bool initPage()
		{
			// An explicit cast, so it throws InvalidCastException if the base navigator is another
			// type.
			navigator = (LinearizationNavigator)base.navigator;
			tankFileExtension = "tank";
			// The table step is matched by step name and the other steps by their Control name.
			// The curve is computed first so that navigator.Ltm is set before the table page is
			// set up.
			if (navigator.CurrentStep.Name == "table")
			{
				CalculateCurveFromTankData();
				LinAssiTankCalculateTable table = new LinAssiTankCalculateTable();
				table.SetEnvironment(arg, navigator, viewSettings);
				editPage = table;
			}
			else
				switch (navigator.CurrentStep.Control)
				{
					case "TankEditCenter":	editPage = new TankEditCenter(); break;
					case "TankEditCap":		editPage = new TankEditCap(); break;
					case "TankEditSegment":	editPage = new TankEditSeg(); break;
					// Any other control name, including an empty one, gets the selection page.
					default:				editPage = new TankEditSelection(); break;
				}
			SetToolbar();
			pageControl = (Control)editPage;
			pageControl.Dock = DockStyle.Fill;
			panelEdit.Controls.Add(pageControl);
			// The handlers are attached before Initialize, so any event that Initialize raises
			// already reaches this page.
			editPage.OnChanged += new TankEditBase.OnChangedEventHandler(editPage_OnChanged);
			editPage.OnAction += new TankEditBase.OnActionEventHandler(editPage_OnAction);
			editPage.OnValidation += new TankEditBase.OnValidationEventHandler(editPage_OnValidation);
			editPage.Initialize(navigator.tank, navigator.CurrentStep, Path.Combine(arg.Context.DtmPath, "bitmaps\\tankedit\\"), arg.Dictionary);
			labelHeader.Text = editPage.Label;
			// Pulls the tank from the new page and draws both pictures once, even if the page
			// raised no change event.
			OnTankChanged(this);
			return true;
		}
		#endregion
		#region Validate Page
		/// <summary>
		/// Gütigkeit der eingegebenen Daten prüfen.
		/// Wird aufgerufen, wenn der Navigationsbutton "Weiter" gedrückt wurde.
		/// </summary>
		public override bool ValidatePage()
		{
			// DataValid is kept up to date by editPage_OnValidation whenever the edit page reports
			// its state.
			return navigator.CurrentStepInfo.DataValid;
		}
		public override string CallbackMessage( string messageType, object messageData )
		{
			// Answers "1" for every message type and data.
			return "1";		// navigate ok
		}
		
		#endregion
		#region Methods
		/// <summary>
		/// Linearisierungskurve berechnen
		/// </summary>
		void CalculateCurveFromTankData()
		{
			TankDefinitionBase			tank = navigator.tank;
			// Zeroes both offsets on the navigator's own tank before Calculate, so values a .def
			// file loaded into AbglHe_0/AbglHe_100 are overwritten here and hTotal below is the
			// full HTotal.
			tank.AbglHe_0 = 0.0D;
			tank.AbglHe_100 = 0.0D;
			tank.Calculate();
			LinTabManager				lin = new LinTabManager();
			P3Functions					specific = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			UnitList					unit = new UnitList(arg.Context.TypeData.UnitTableSelection);
			int							iSourceUnit = unit.UnitNo(tank.Unit);
			
			// Scaling unit and format come from device variables whose names P3Functions supplies.
			int					iUnit = arg.Variables.GetVariable(specific.GetParNameScalingUnit(arg)).ValueInt;
			int					iFormat = arg.Variables.GetVariable(specific.GetParNameScalingFormat(arg)).ValueInt;
			// Only these HART unit codes are kept as scaling unit; any other code is replaced by
			// the code for HART 43 (m³ per the comment below) with format 3, which the print code
			// turns into "0.000".
			string				listUnit = ",41,236,43,113,40,112,46,";
			// The value is wrapped in commas so that a code such as 4 cannot match inside ",41,".
			if (listUnit.IndexOf("," + unit.GetHartUnit(iUnit) + ",") < 0)
			{
				iUnit = UnitList.GetUnitCodeFromHart(43, arg.Context);	// Anzeige von m³
				iFormat = 3;
			}

			// Height of the vessel in the device's unit, converted from the tank's own unit.
			double				hTotal = unit.ConvertUnit(tank.HTotal - tank.AbglHe_0 - tank.AbglHe_100, iSourceUnit, arg.Variables.GetVariable( specific.GetParNameDeviceUnit() ).ValueInt);

			// The length factor from the tank unit to the HART-45 unit is cubed for volume; with a
			// factor of 0.001, one cubic tank unit becomes 1e-9. The float cast drops precision.
			double				factor = unit.ConvertUnit(1.0D, iSourceUnit, UnitList.GetUnitCodeFromHart(45,arg.Context));
			double				volTot = (float)((tank.Vol_100 - tank.Vol_0) * factor * factor * factor);
		
			double				sensorVesselTopDist = arg.Variables.GetVariable( "LinarizationCurve_SensorZeroToVesselTopDistance" ).ValueDbl;
			// The empty level lies a whole vessel height below the distance; e.g. hTotal 5.0 and
			// distance 0.3 give AdjDist0 5.3 and AdjDist100 0.3.
			lin.AdjDist0 = (float) (hTotal + sensorVesselTopDist);
			lin.AdjDist100 = (float) sensorVesselTopDist;
			lin.SocketH = (float)sensorVesselTopDist;
			lin.VesselH = (float)hTotal;

			// Copies the tank's first Np level/volume points into the table, in order, at the same
			// index.
			for (int i=0; i<tank.Np; i++)
			{
				lin.InitPercentTablePoint((float)tank.Xp[i], (float)tank.Yp[i], i);
			}
			// The used percent is turned into a fraction; e.g. 80 gives 0.8, so Scale100 becomes
			// 80 % of volTot, converted from the HART-43 unit into the scaling unit.
			double				percent = lin.GetUsedVolumePercent() / 100.0D;
			lin.Scale100 = (float)unit.ConvertUnit(volTot  * percent, UnitList.GetUnitCodeFromHart(43, arg.Context), iUnit);
			lin.Scale0 = (float)0.0D;
			lin.ScalingFormat = iFormat;
			lin.ScalingUnit = iUnit;
			lin.CalculateToScaledTank();
			// The table page and printing both read the result from here.
			navigator.Ltm = lin;
		}
		private void editPage_OnChanged(object sender)
		{
			OnTankChanged(sender);
		}
		private void editPage_OnAction(object sender, string action)
		{
			switch (action)
			{
				// Only the "RedrawPicture" action is handled; any other action string is ignored.
				case "RedrawPicture" :
					// Without a tank nothing is drawn. The else belongs to the inner if: the
					// result step lets its page draw the whole tank into picTank, and every other
					// step draws the detail and the highlighted overview separately.
					if (navigator.tank != null)
						if (navigator.CurrentStep.Control == "TankEditResult")
							picTank.Image = editPage.GetBitmap(picTank.Width, picTank.Height);
						else
						{
							picDetail.Image = editPage.GetBitmap();
							TankPict			pict = new TankPict(navigator.tank, picTank.Width, picTank.Height);
							if (viewSettings != null)
								pict.HighlightColor = viewSettings.TreeColor;
							picTank.Image = pict.GetBitmap(editPage.Highlight);
						}
						break;
			}
		}
		private void editPage_OnValidation(object sender, bool valid)
		{
			// Stored per step so ValidatePage can answer when "Weiter" is pressed.
			navigator.CurrentStepInfo.DataValid = valid;
		}
		private void OnTankChanged(object sender)
		{
			// GetData must return a TankDefinitionBase; with anything else the "as" cast gives
			// null and the next line throws.
			navigator.tank = editPage.GetData() as TankDefinitionBase;
			navigator.tank.Initialize();
			picDetail.Image = editPage.GetBitmap();
			TankPict			pict = new TankPict(navigator.tank, picTank.Width, picTank.Height);
			// The highlight colour is changed only when view settings exist; otherwise TankPict
			// keeps its own.
			if (viewSettings != null)
				pict.HighlightColor = viewSettings.TreeColor;
			picTank.Image = pict.GetBitmap(editPage.Highlight);
		}
		private void SetToolbar()
		{
			// The segment tools and their separator are visible only on the step named "segment",
			// the only step where editPage is a TankEditSeg.
			if (navigator.CurrentStep.Name == "segment")
			{
				toolInsertSeg.Visible = true;
				toolDeleteSeg.Visible = true;
				toolUpSeg.Visible = true;
				toolDownSeg.Visible = true;
				toolSepSeg.Visible = true;
			}
			else
			{
				toolInsertSeg.Visible = false;
				toolDeleteSeg.Visible = false;
				toolUpSeg.Visible = false;
				toolDownSeg.Visible = false;
				toolSepSeg.Visible = false;
			}
		}
		private void menFileOpen_Click(object sender, System.EventArgs e)
		{
			// With private dialogs disabled, the dictionary text "26" is shown in place of the
			// file dialog.
			if (!arg.Context.PrivateDialogEnabled)
				arg.Context.SpecificFunctionContext.FdtExclamationBox( arg.Dictionary.Text("26") );
			else
			{
				openFile = new OpenFileDialog();
				openFile.AddExtension = true;
				openFile.DefaultExt = this.tankFileExtension;
				// Both .tank and .def files appear under one filter entry; the extension decides
				// which loader reads the file.
				openFile.Filter = string.Format( "Tank|*.{0};*.def", tankFileExtension);
				openFile.FileName = "";
			
				if (openFile.ShowDialog() == DialogResult.OK )
				{
					// The comparison is exact, so only a lower-case ".def" goes to the INI reader
					// and every other name is read as XML.
					if (Path.GetExtension(openFile.FileName) == ".def")
						loadDefConfig(openFile.FileName);
					else
						loadConfig(openFile.FileName);
				}
			}
		}
		private void menFileSave_Click(object sender, System.EventArgs e)
		{
			if (this.tankFile == null || this.tankFile == "")
				menFileSaveAs_Click(sender, e);
			else
				saveConfig(this.tankFile);
		}
		private void menFileSaveAs_Click(object sender, System.EventArgs e)
		{
			if (!arg.Context.PrivateDialogEnabled)
				arg.Context.SpecificFunctionContext.FdtExclamationBox( arg.Dictionary.Text("26") );
			else
			{
				saveFile = new SaveFileDialog();
				saveFile.DefaultExt = this.tankFileExtension;
				// Two filter entries: tank definitions and a plain text table.
				saveFile.Filter = string.Format( "Tank|*.{0}|Table|*.txt", tankFileExtension);
				if (saveFile.ShowDialog() == DialogResult.OK)
				{
					// A ".txt" name exports the level/volume table; any other name saves the tank
					// definition and becomes the file of a later plain save.
					if (Path.GetExtension(saveFile.FileName) == ".txt")
						saveTable(saveFile.FileName);
					else
					{
						tankFile = saveFile.FileName;
						saveConfig(tankFile);
					}
				}
			}
		}
		private void menFilePrint_Click(object sender, System.EventArgs e)
		{
			// Printing needs navigator.Ltm, which CalculateCurveFromTankData sets.
			UnitList			unit = new UnitList(arg.Context.TypeData.UnitTableSelection);
			int					iSourceUnit = unit.UnitNo(navigator.tank.Unit);
			double				factor = unit.ConvertUnit(1.0D, iSourceUnit, UnitList.GetUnitCodeFromHart(45,arg.Context));
			// Despite its name, volTot here is a conversion factor: one cubic tank unit expressed
			// in the scaling unit.
			double				volTot = factor * factor * factor * unit.ConvertUnit(1.0D, UnitList.GetUnitCodeFromHart(43, arg.Context), navigator.Ltm.ScalingUnit);
			// The scaling format is the number of decimals; 3 gives "0.000", and 0 gives "0.".
			string				sFormat = "0." + new string('0', navigator.Ltm.ScalingFormat);
			// Dokumentation drucken
			Documentation doc = new Documentation();
			doc.SetEnv( arg.Variables, new DeviceDescription.Parameters(), arg.Context, arg.Dictionary );
			PrintDetails	details = new PrintDetails();
			details.PrintDeviceData = false;
			details.Headline = arg.Dictionary.Text("3911");
			doc.TankDefinition(navigator.tank, unit.Unit(navigator.Ltm.ScalingUnit), sFormat, volTot, details);
			
			bool ok = doc.StartViewer();
		}
		private void saveTable(string filename)
		{
			FileInfo			fi = new FileInfo(filename);
			FileStream			fs = fi.Create();
			StreamWriter		sw = new StreamWriter(fs);
			double				val = double.MinValue;
			// Points are written until Xp drops below the previous value; setting i to the length
			// ends the loop. E.g. Xp 0, 1, 2, 0 writes three lines.
			for (int i=0; i<navigator.tank.Xp.Length; i++)
			{
				if (navigator.tank.Xp[i]<val)
				{
					i = navigator.tank.Xp.Length;
				}
				else
				{
					// Level padded to 13 characters, then a space and the volume, each with three
					// decimals.
					string			sLine = navigator.tank.Xp[i].ToString("0.000").PadRight(13, ' ') + " " + 
						navigator.tank.Yp[i].ToString("0.000");
					// The formats use the current culture, so a decimal comma is turned into a
					// point.
					sLine = sLine.Replace(",", ".");
					sw.WriteLine(sLine);
					val = navigator.tank.Xp[i];
				}
			}
			sw.Flush();
			// Closing the writer also closes the FileStream beneath it.
			sw.Close();
		}
		private void saveConfig(string filename)
		{
			// Writes the tank as XML; loadConfig reads the same format back.
			LinCurveDefinition.SaveObjectAsXml(navigator.tank, filename);
		}
		private void loadConfig(string filename)
		{
			TankDefinitionBase		tank = LinCurveDefinition.ReadObjectFromXml(filename) as TankDefinitionBase;
			// A file whose content is not a TankDefinitionBase, or one opened while another page
			// is showing, changes nothing.
			if (tank != null)
				if (pageControl is TankEditSelection)
				{
					navigator.tank = tank;
					(pageControl as TankEditSelection).SelectionChanged(tank);
					OnTankChanged(this);
				}
		}

		#endregion

		#region Segment
		private void tools_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The Tags are set in InitializeComponent. "file" and "segInsert" have drop-down menus
			// with their own handlers, so they have no case here.
			switch (e.Button.Tag.ToString())
			{
				case "segDelete" :
					(editPage as TankEditSeg).EditAction( TankEditSeg.EditActions.delete );
					break;
				case "segUp" :
					(editPage as TankEditSeg).EditAction( TankEditSeg.EditActions.moveUp );
					break;
				case "segDown" :
					(editPage as TankEditSeg).EditAction( TankEditSeg.EditActions.moveDown );
					break;
				case "openFile" :
					menFileOpen_Click(sender, e);
					break;
				case "print" :
					menFilePrint_Click(sender, e);
					break;
			}
		}

		/// <summary>
		/// Each insert item asks the segment editor to add a segment of one type.
		/// </summary>
		private void menuInsBox_Click(object sender, System.EventArgs e)
		{
			(editPage as TankEditSeg).EditAction( TankEditSeg.EditActions.add, TankSegment.TankSegmentType.box );
		}

		private void menuInsCone_Click(object sender, System.EventArgs e)
		{
			(editPage as TankEditSeg).EditAction( TankEditSeg.EditActions.add, TankSegment.TankSegmentType.cone );
		}

		private void menuInsCyl_Click(object sender, System.EventArgs e)
		{
			(editPage as TankEditSeg).EditAction( TankEditSeg.EditActions.add, TankSegment.TankSegmentType.cylinder );
		}

		private void menuInsPyr_Click(object sender, System.EventArgs e)
		{
			(editPage as TankEditSeg).EditAction( TankEditSeg.EditActions.add, TankSegment.TankSegmentType.pyramid);
		}

		private void saveFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// An empty name cancels the dialog; an existing file asks first, and answering No
			// cancels.
			if (sender is SaveFileDialog)
			{
				SaveFileDialog		dlg = sender as SaveFileDialog;
				string				filename = dlg.FileName;
				if (filename == "")
					e.Cancel = true;
				else if (File.Exists(filename))
				{
					DialogResult		dr = this.arg.Context.SpecificFunctionContext.FdtQuestionBox(
						arg.Dictionary.Text("dev_sId_120", filename), 
						MessageBoxButtons.YesNo);
					if (dr == DialogResult.No)
						e.Cancel = true;
				}
			}
		}
		private void loadDefConfig(string filename)
		{
			IniFile					def = new IniFile(filename);
			StreamReader			sr = new StreamReader(filename);
			int						iUnitFactor = 1;
			TankDefinitionBase		tank = null;
			bool					bTankEndSym = false;
			int						iSegs = 0;
			TankSegment				seg = null;
			string					sUnit = "";
			// T_Meh selects the unit name and a multiplier applied to every length read; e.g. code
			// "1" gives "mm" with factor 10, so 12.5 becomes 125. An unknown code leaves the unit
			// empty and the factor 1.
			switch (def.GetIniValue("Tank", "T_Meh"))
			{
				case "0" : sUnit = "m"; break;
				case "1" : sUnit = "mm"; iUnitFactor = 10; break;
				case "2" : sUnit = "mm"; break;
				case "3" : sUnit = "ft"; break;
				case "4" : sUnit = "in"; break;
				case "11": sUnit = "ft"; iUnitFactor = 3; break;
			}
			// Types 1 and 2 read the same TypSL keys, type 2 adding N_W unscaled as Angle. Type 3
			// reads TypK and type 4 reads TypU; type 5 and any other code leave tank null, so
			// nothing is loaded.
			switch (def.GetIniValue("Tank", "T_Typ"))
			{
				case "1" :
					TankDefinitionSt st = new TankDefinitionSt();
					st.WallThk = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd")) * iUnitFactor;
					st.top = loadTankEnd(def, "A", iUnitFactor);
					// The one B_DI value serves as the inner diameter of the body and of both
					// ends.
					st.top.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * iUnitFactor;
					st.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * iUnitFactor;
					st.CentralHeight = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_ZH")) * iUnitFactor;
					st.bottom = loadTankEnd(def, "C", iUnitFactor);
					st.bottom.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * iUnitFactor;
					st.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_0")) * iUnitFactor;
					st.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_100")) * iUnitFactor;
					st.Unit = sUnit;
					tank = st;
					break;
				case "2" :
					TankDefinitionLy ly = new TankDefinitionLy();
					ly.WallThk = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd")) * iUnitFactor;
					ly.Angle = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "N_W"));
					ly.top = loadTankEnd(def, "A", iUnitFactor);
					ly.top.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * iUnitFactor;
					ly.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * iUnitFactor;
					ly.CentralHeight = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_ZH")) * iUnitFactor;
					ly.bottom = loadTankEnd(def, "C", iUnitFactor);
					ly.bottom.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * iUnitFactor;
					ly.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_0")) * iUnitFactor;
					ly.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_100")) * iUnitFactor;
					ly.Unit = sUnit;
					tank = ly;
					break;
				case "3" :		//Spheric
					TankDefinitionSphere sphere = new TankDefinitionSphere();
					sphere.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypK", "B_DI")) * iUnitFactor;
					sphere.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypK", "H_0")) * iUnitFactor;
					sphere.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypK", "H_100")) * iUnitFactor;
					sphere.Unit = sUnit;
					tank = sphere;
					break;
				case "4" :		//User
					TankDefinitionSegment us = new TankDefinitionSegment();
					// U_QS "1" makes rectangular segments (box, pyramid) with depth keys;
					// otherwise round ones (cylinder, cone). Keys carry a two-digit index, e.g.
					// U_H03 for segment 3.
					bTankEndSym = (def.GetIniValue("TypU", "U_QS") == "1");
					iSegs = DtmMethodsBase.IntParse(def.GetIniValue("TypU", "U_N"));
					us.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "H_0")) * iUnitFactor;
					us.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "H_100")) * iUnitFactor;
					for (int i=1; i<=iSegs; i++)
					{
						switch (def.GetIniValue("TypU", "U_Typ" + i.ToString("00")))
						{
							case "1" :
								if (bTankEndSym)
								{
									seg = new TankSegmentBox();
									seg.SetProperty(TankSegment.Properties.BottomWidth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + i.ToString("00"))) * iUnitFactor).ToString());
									seg.SetProperty(TankSegment.Properties.BottomDepth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DBZ" + i.ToString("00"))) * iUnitFactor).ToString());
								}
								else
								{
									seg = new TankSegmentCylinder();
									seg.SetProperty(TankSegment.Properties.BottomWidth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + i.ToString("00"))) * iUnitFactor).ToString());
								}
								break;
							// Codes 2 and 3 both give a tapered segment with top and bottom
							// widths.
							case "2" :
							case "3" :
								if (bTankEndSym)
								{
									seg = new TankSegmentPyramid();
									seg.SetProperty(TankSegment.Properties.BottomWidth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + i.ToString("00"))) * iUnitFactor).ToString());
									seg.SetProperty(TankSegment.Properties.TopWidth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DT" + i.ToString("00"))) * iUnitFactor).ToString());
									seg.SetProperty(TankSegment.Properties.BottomDepth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DBZ" + i.ToString("00"))) * iUnitFactor).ToString());
									seg.SetProperty(TankSegment.Properties.TopDepth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DTZ" + i.ToString("00"))) * iUnitFactor).ToString());
								}
								else
								{
									seg = new TankSegmentCone();
									seg.SetProperty(TankSegment.Properties.BottomWidth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + i.ToString("00"))) * iUnitFactor).ToString());
									seg.SetProperty(TankSegment.Properties.TopWidth, 
										(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DT" + i.ToString("00"))) * iUnitFactor).ToString());
								}
								break;
							default :
								// An unknown segment code skips the rest of the loop body, so no
								// height is read and nothing is added.
								continue;
						}
						// Values pass through SetProperty as strings formatted in the current
						// culture.
						seg.SetProperty(TankSegment.Properties.Height, 
							(DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_H" + i.ToString("00"))) * iUnitFactor).ToString());
						us.Items.Add(seg);
					}
					tank = us;
					break;
				case "5" :
					break;
			}
			// Same guard as loadConfig: the import applies only while the selection page is
			// showing.
			if (tank != null)
				if (pageControl is TankEditSelection)
				{
					navigator.tank = tank;
					(pageControl as TankEditSelection).SelectionChanged(tank);
					OnTankChanged(this);
				}
		}
		/// <summary>
		/// Reads one end from section TypSL, with "A" prefixing the top's keys and "C" the
		/// bottom's.
		/// </summary>
		private TankEnd loadTankEnd(IniFile def, string sSegmentChar, int iUnitFactor)
		{
			TankEnd				end = null;
			// Codes 6 and 7 both give a TankEndDin6608. Any other code returns null, and the
			// caller's InnerDia assignment then throws.
			switch (def.GetIniValue("TypSL", sSegmentChar + "_Typ").Trim())
			{
				case "0" :		// Boden/Deckel (kein)
					end = new TankEndFlat();
					break;
				case "1" :
					end = new TankEndSpheric();
					break;
				case "2" :
					end = new TankEndCone();
					break;
				case "3" :
					end = new TankEndKloepper();
					break;
				case "4" :
					end = new TankEndKorbbogen();
					break;
				case "5" :
					end = new TankEndSlope();
					break;
				case "6" :
					end = new TankEndDin6608();
					break;
				case "7" :		// Boden/Deckel (gewölbt)
					end = new TankEndDin6608();
					break;
			}
			if (end is TankEndRounded)
			{
				(end as TankEndRounded).H1 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_H1")) * iUnitFactor;
				(end as TankEndRounded).WallThk = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd")) * iUnitFactor;
			}
			// Spheric and flat ends take their height from _H, slope and cone ends from _HS, and a
			// cone also reads its end diameter from _DE.
			if (end is TankEndSpheric || end is TankEndFlat)
				end.Height = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_H")) * iUnitFactor;
			if (end is TankEndSlope)
				end.Height = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_HS")) * iUnitFactor;
			if (end is TankEndCone)
			{
				end.Height = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_HS")) * iUnitFactor;
				(end as TankEndCone).EndDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_DE")) * iUnitFactor;
			}
			return end;
		}


		#endregion
	}
}
