namespace ZALVAREN.EddDtmSuite.Runtime.GUI {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.Tank;

    public partial class TankCalculationPageBar80 : AssistentPageBase {
        private LinearizationNavigatorBar80 navigator;
        private string tankFileExtension;
        private string tankFile;
        private Control pageControl;
        private IEditPage editPage;
        private ToolBar tools;
        private PictureBox picDetail;
        private PictureBox picTank;
        private ImageList imageList1;
        private ToolBarButton toolFile;
        private ContextMenu contextMenuFile;
        private MenuItem menFileSave;
        private MenuItem menFileSaveAs;
        private OpenFileDialog openFile;
        private SaveFileDialog saveFile;
        private ContextMenu contextMenuInsert;
        private MenuItem menuInsCyl;
        private MenuItem menuInsBox;
        private MenuItem menuInsCone;
        private MenuItem menuInsPyr;
        private ToolBarButton toolInsertSeg;
        private ToolBarButton toolDeleteSeg;
        private ToolBarButton toolUpSeg;
        private ToolBarButton toolDownSeg;
        private ToolBarButton toolSepSeg;
        private ToolBarButton toolOpenFile;
        private ToolBarButton toolPrint;
        private IContainer components;

        public TankCalculationPageBar80() {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(TankCalculationPage));
            this.picDetail = new PictureBox();
            this.picTank = new PictureBox();
            this.imageList1 = new ImageList(this.components);
            this.tools = new ToolBar();
            this.toolOpenFile = new ToolBarButton();
            this.toolFile = new ToolBarButton();
            this.contextMenuFile = new ContextMenu();
            this.menFileSave = new MenuItem();
            this.menFileSaveAs = new MenuItem();
            this.toolSepSeg = new ToolBarButton();
            this.toolInsertSeg = new ToolBarButton();
            this.contextMenuInsert = new ContextMenu();
            this.menuInsCyl = new MenuItem();
            this.menuInsBox = new MenuItem();
            this.menuInsCone = new MenuItem();
            this.menuInsPyr = new MenuItem();
            this.toolDeleteSeg = new ToolBarButton();
            this.toolUpSeg = new ToolBarButton();
            this.toolDownSeg = new ToolBarButton();
            this.toolPrint = new ToolBarButton();
            this.panelPicture.SuspendLayout();
            base.SuspendLayout();
            this.panelPicture.Controls.Add(this.picTank);
            this.panelPicture.Controls.Add(this.picDetail);
            this.panelPicture.Location = new Point(0, 60);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.picDetail, 0);
            this.panelPicture.Controls.SetChildIndex(this.picTank, 0);
            this.panelEdit.Location = new Point(0, 260);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new Size(0x250, 0x7c);
            this.panelHeader.Location = new Point(0, 0x1c);
            this.panelHeader.Name = "panelHeader";
            this.labelHeader.Name = "labelHeader";
            this.lblHdInfo.Name = "lblHdInfo";
            this.vvoProgressBar1.Name = "vvoProgressBar1";
            this.picDetail.BackColor = Color.White;
            this.picDetail.Location = new Point(8, 8);
            this.picDetail.Name = "picDetail";
            this.picDetail.Size = new Size(300, 0xb8);
            this.picDetail.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picDetail.TabIndex = 5;
            this.picDetail.TabStop = false;
            this.picTank.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.picTank.BackColor = Color.FromArgb(240, 240, 240);
            this.picTank.Location = new Point(0x138, 8);
            this.picTank.Name = "picTank";
            this.picTank.Size = new Size(0x110, 0xb8);
            this.picTank.TabIndex = 6;
            this.picTank.TabStop = false;
            this.imageList1.ColorDepth = ColorDepth.Depth24Bit;
            this.imageList1.ImageSize = new Size(0x10, 0x10);
            this.imageList1.ImageStream = (ImageListStreamer) manager.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            this.tools.Buttons.AddRange(new ToolBarButton[] { this.toolOpenFile, this.toolPrint, this.toolFile, this.toolSepSeg, this.toolInsertSeg, this.toolDeleteSeg, this.toolUpSeg, this.toolDownSeg });
            this.tools.ButtonSize = new Size(20, 20);
            this.tools.DropDownArrows = true;
            this.tools.ImageList = this.imageList1;
            this.tools.Location = new Point(0, 0);
            this.tools.Name = "tools";
            this.tools.ShowToolTips = true;
            this.tools.Size = new Size(0x250, 0x1c);
            this.tools.TabIndex = 0;
            this.tools.ButtonClick += new ToolBarButtonClickEventHandler(this.tools_ButtonClick);
            this.toolOpenFile.ImageIndex = 6;
            this.toolOpenFile.Tag = "openFile";
            this.toolFile.DropDownMenu = this.contextMenuFile;
            this.toolFile.ImageIndex = 0;
            this.toolFile.Style = ToolBarButtonStyle.DropDownButton;
            this.toolFile.Tag = "file";
            this.toolFile.ToolTipText = "Datei";
            this.contextMenuFile.MenuItems.AddRange(new MenuItem[] { this.menFileSave, this.menFileSaveAs });
            this.menFileSave.Index = 0;
            this.menFileSave.Text = "Speichern";
            this.menFileSave.Click += new EventHandler(this.menFileSave_Click);
            this.menFileSaveAs.Index = 1;
            this.menFileSaveAs.Text = "Speichern unter ...";
            this.menFileSaveAs.Click += new EventHandler(this.menFileSaveAs_Click);
            this.toolSepSeg.Style = ToolBarButtonStyle.Separator;
            this.toolInsertSeg.DropDownMenu = this.contextMenuInsert;
            this.toolInsertSeg.ImageIndex = 2;
            this.toolInsertSeg.Style = ToolBarButtonStyle.DropDownButton;
            this.toolInsertSeg.Tag = "segInsert";
            this.toolInsertSeg.ToolTipText = "Segment hinzufügen";
            this.contextMenuInsert.MenuItems.AddRange(new MenuItem[] { this.menuInsCyl, this.menuInsBox, this.menuInsCone, this.menuInsPyr });
            this.menuInsCyl.Index = 0;
            this.menuInsCyl.Text = "Zylinder";
            this.menuInsCyl.Click += new EventHandler(this.menuInsCyl_Click);
            this.menuInsBox.Index = 1;
            this.menuInsBox.Text = "Quader";
            this.menuInsBox.Click += new EventHandler(this.menuInsBox_Click);
            this.menuInsCone.Index = 2;
            this.menuInsCone.Text = "Kegel";
            this.menuInsCone.Click += new EventHandler(this.menuInsCone_Click);
            this.menuInsPyr.Index = 3;
            this.menuInsPyr.Text = "Pyramide";
            this.menuInsPyr.Click += new EventHandler(this.menuInsPyr_Click);
            this.toolDeleteSeg.ImageIndex = 3;
            this.toolDeleteSeg.Tag = "segDelete";
            this.toolDeleteSeg.ToolTipText = "Segment Löschen";
            this.toolUpSeg.ImageIndex = 5;
            this.toolUpSeg.Tag = "segUp";
            this.toolUpSeg.ToolTipText = "Segment nach oben verschieben";
            this.toolDownSeg.ImageIndex = 4;
            this.toolDownSeg.Tag = "segDown";
            this.toolDownSeg.ToolTipText = "Segment nach unten verschieben";
            this.toolPrint.ImageIndex = 7;
            this.toolPrint.Tag = "print";
            base.Controls.Add(this.tools);
            base.Name = "TankCalculationPage";
            base.Controls.SetChildIndex(this.tools, 0);
            base.Controls.SetChildIndex(this.panelHeader, 0);
            base.Controls.SetChildIndex(this.panelPicture, 0);
            base.Controls.SetChildIndex(this.panelEdit, 0);
            this.panelPicture.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public override bool ValidatePage() {
            return this.navigator.CurrentStepInfo.DataValid;
        }

        public override string CallbackMessage(string messageType, object messageData) {
            return "1";
        }

        private void CalculateCurveFromTankData() {
            TankDefinitionBase tank = this.navigator.tank;
            tank.AbglHe_0 = 0.0;
            tank.AbglHe_100 = 0.0;
            tank.Calculate();
            LinTabManagerBar linTabManager = new LinTabManagerBar();
            P3BarFunctions p3Functions = (P3BarFunctions) DtmMethodsBase.GetFunctionsByNamespace(base.arg.Context.FunctionNameSpace);
            UnitList unitList = p3Functions.GetUnitList(base.arg);
            int unitNo = unitList.UnitNo(tank.Unit);
            int iScalingUnit = base.arg.Variables.GetVariable(p3Functions.GetParNameScalingUnit(base.arg)).ValueInt;
            int iScalingFormat = base.arg.Variables.GetVariable(p3Functions.GetParNameScalingFormat(base.arg)).ValueInt;
            string volumeUnits = ",41,236,43,113,40,112,46,";
            if (volumeUnits.IndexOf("," + unitList.GetHartUnit(iScalingUnit) + ",") < 0) {
                iScalingUnit = UnitList.GetUnitCodeFromHart(0x2b, base.arg.Context);
                iScalingFormat = 3;
            }
            double vesselHeight = unitList.ConvertUnit(tank.HTotal - tank.AbglHe_0 - tank.AbglHe_100, unitNo, base.arg.Variables.GetVariable(p3Functions.GetParNameDeviceUnit()).ValueInt);
            double lengthFactor = unitList.ConvertUnit(1.0, unitNo, UnitList.GetUnitCodeFromHart(0x2d, base.arg.Context));
            float volume = (float) (((tank.Vol_100 - tank.Vol_0) * lengthFactor) * lengthFactor * lengthFactor);
            double sensorOffset = base.arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl;
            linTabManager.AdjHeight0 = (float) (-sensorOffset);
            linTabManager.AdjHeight100 = (float) (vesselHeight - sensorOffset);
            linTabManager.SocketH = (float) sensorOffset;
            linTabManager.VesselH = (float) vesselHeight;
            for (int i = 0; i < tank.Np; i++) {
                linTabManager.InitPercentTablePoint((float) tank.Xp[i], (float) tank.Yp[i], i);
            }
            double usedFraction = linTabManager.GetUsedVolumePercent() / 100.0;
            linTabManager.Scale100 = (float) unitList.ConvertUnit(volume * usedFraction, UnitList.GetUnitCodeFromHart(0x2b, base.arg.Context), iScalingUnit);
            linTabManager.Scale0 = 0f;
            linTabManager.ScalingFormat = iScalingFormat;
            linTabManager.ScalingUnit = iScalingUnit;
            linTabManager.CalculateToScaledTank();
            this.navigator.Ltm = linTabManager;
        }

        private void editPage_OnChanged(object sender) {
            this.OnTankChanged(sender);
        }

        private void editPage_OnAction(object sender, string action) {
            string actionName;
            if (((actionName = action) != null) && (actionName == "RedrawPicture")) {
                if (this.navigator.tank != null) {
                    if (this.navigator.CurrentStep.Control == "TankEditResult") {
                        this.picTank.Image = this.editPage.GetBitmap(this.picTank.Width, this.picTank.Height);
                    }
                    else {
                        this.picDetail.Image = this.editPage.GetBitmap();
                        TankPict pict = new TankPict(this.navigator.tank, this.picTank.Width, this.picTank.Height);
                        if (this.viewSettings != null) {
                            pict.HighlightColor = this.viewSettings.TreeColor;
                        }
                        this.picTank.Image = pict.GetBitmap(this.editPage.Highlight);
                    }
                }
            }
        }

        private void editPage_OnValidation(object sender, bool valid) {
            this.navigator.CurrentStepInfo.DataValid = valid;
        }

        private void OnTankChanged(object sender) {
            this.navigator.tank = this.editPage.GetData() as TankDefinitionBase;
            this.navigator.tank.Initialize();
            this.picDetail.Image = this.editPage.GetBitmap();
            TankPict pict = new TankPict(this.navigator.tank, this.picTank.Width, this.picTank.Height);
            if (this.viewSettings != null) {
                pict.HighlightColor = this.viewSettings.TreeColor;
            }
            this.picTank.Image = pict.GetBitmap(this.editPage.Highlight);
        }

        private void loadConfig(string filename) {
            TankDefinitionBase tank = LinCurveDefinition.ReadObjectFromXml(filename) as TankDefinitionBase;
            if ((tank != null) && (this.pageControl is TankEditSelection)) {
                this.navigator.tank = tank;
                (this.pageControl as TankEditSelection).SelectionChanged(tank);
                this.OnTankChanged(this);
            }
        }

        private ZALVAREN.EddDtmSuite.Runtime.Tank.TankEnd loadTankEnd(IniFile def, string sSegmentChar, int iUnitFactor) {
            ZALVAREN.EddDtmSuite.Runtime.Tank.TankEnd end = null;
            string endType = def.GetIniValue("TypSL", sSegmentChar + "_Typ").Trim();
            switch (endType) {
                case "0":
                    end = new TankEndFlat();
                    break;
                case "1":
                    end = new TankEndSpheric();
                    break;
                case "2":
                    end = new TankEndCone();
                    break;
                case "3":
                    end = new TankEndKloepper();
                    break;
                case "4":
                    end = new TankEndKorbbogen();
                    break;
                case "5":
                    end = new TankEndSlope();
                    break;
                case "6":
                case "7":
                    end = new TankEndDin6608();
                    break;
            }
            if (end is TankEndRounded) {
                (end as TankEndRounded).H1 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_H1")) * iUnitFactor;
                (end as TankEndRounded).WallThk = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd")) * iUnitFactor;
            }
            if ((end is TankEndSpheric) || (end is TankEndFlat)) {
                end.Height = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_H")) * iUnitFactor;
            }
            if (end is TankEndSlope) {
                end.Height = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_HS")) * iUnitFactor;
            }
            if (end is TankEndCone) {
                end.Height = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_HS")) * iUnitFactor;
                (end as TankEndCone).EndDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar + "_DE")) * iUnitFactor;
            }
            return end;
        }

        private void loadDefConfig(string filename) {
            IniFile def = new IniFile(filename);
            int unitFactor = 1;
            TankDefinitionBase tank = null;
            bool rectangular = false;
            int segmentCount = 0;
            TankSegment segment = null;
            string unit = "";
            switch (def.GetIniValue("Tank", "T_Meh")) {
                case "0":
                    unit = "m";
                    break;
                case "1":
                    unit = "mm";
                    unitFactor = 10;
                    break;
                case "2":
                    unit = "mm";
                    break;
                case "3":
                    unit = "ft";
                    break;
                case "4":
                    unit = "in";
                    break;
                case "11":
                    unit = "ft";
                    unitFactor = 3;
                    break;
            }
            switch (def.GetIniValue("Tank", "T_Typ")) {
                case "1": {
                    TankDefinitionSt standing = new TankDefinitionSt();
                    standing.WallThk = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd")) * unitFactor;
                    standing.top = this.loadTankEnd(def, "A", unitFactor);
                    standing.top.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * unitFactor;
                    standing.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * unitFactor;
                    standing.CentralHeight = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_ZH")) * unitFactor;
                    standing.bottom = this.loadTankEnd(def, "C", unitFactor);
                    standing.bottom.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * unitFactor;
                    standing.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_0")) * unitFactor;
                    standing.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_100")) * unitFactor;
                    standing.Unit = unit;
                    tank = standing;
                    break;
                }
                case "2": {
                    TankDefinitionLy lying = new TankDefinitionLy();
                    lying.WallThk = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd")) * unitFactor;
                    lying.Angle = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "N_W"));
                    lying.top = this.loadTankEnd(def, "A", unitFactor);
                    lying.top.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * unitFactor;
                    lying.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * unitFactor;
                    lying.CentralHeight = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_ZH")) * unitFactor;
                    lying.bottom = this.loadTankEnd(def, "C", unitFactor);
                    lying.bottom.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * unitFactor;
                    lying.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_0")) * unitFactor;
                    lying.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "H_100")) * unitFactor;
                    lying.Unit = unit;
                    tank = lying;
                    break;
                }
                case "3": {
                    TankDefinitionSphere sphere = new TankDefinitionSphere();
                    sphere.InnerDia = DtmMethodsBase.DoubleParse(def.GetIniValue("TypK", "B_DI")) * unitFactor;
                    sphere.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypK", "H_0")) * unitFactor;
                    sphere.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypK", "H_100")) * unitFactor;
                    sphere.Unit = unit;
                    tank = sphere;
                    break;
                }
                case "4": {
                    TankDefinitionSegment segmented = new TankDefinitionSegment();
                    rectangular = def.GetIniValue("TypU", "U_QS") == "1";
                    segmentCount = DtmMethodsBase.IntParse(def.GetIniValue("TypU", "U_N"));
                    segmented.AbglHe_0 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "H_0")) * unitFactor;
                    segmented.AbglHe_100 = DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "H_100")) * unitFactor;
                    for (int index = 1; index <= segmentCount; index++) {
                        string number = index.ToString("00");
                        switch (def.GetIniValue("TypU", "U_Typ" + number)) {
                            case "1":
                                if (rectangular) {
                                    segment = new TankSegmentBox();
                                    segment.SetProperty(TankSegment.Properties.BottomWidth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + number)) * unitFactor).ToString());
                                    segment.SetProperty(TankSegment.Properties.BottomDepth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DBZ" + number)) * unitFactor).ToString());
                                }
                                else {
                                    segment = new TankSegmentCylinder();
                                    segment.SetProperty(TankSegment.Properties.BottomWidth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + number)) * unitFactor).ToString());
                                }
                                break;
                            case "2":
                            case "3":
                                if (rectangular) {
                                    segment = new TankSegmentPyramid();
                                    segment.SetProperty(TankSegment.Properties.BottomWidth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + number)) * unitFactor).ToString());
                                    segment.SetProperty(TankSegment.Properties.TopWidth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DT" + number)) * unitFactor).ToString());
                                    segment.SetProperty(TankSegment.Properties.BottomDepth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DBZ" + number)) * unitFactor).ToString());
                                    segment.SetProperty(TankSegment.Properties.TopDepth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DTZ" + number)) * unitFactor).ToString());
                                }
                                else {
                                    segment = new TankSegmentCone();
                                    segment.SetProperty(TankSegment.Properties.BottomWidth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DB" + number)) * unitFactor).ToString());
                                    segment.SetProperty(TankSegment.Properties.TopWidth, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_DT" + number)) * unitFactor).ToString());
                                }
                                break;
                            default:
                                continue;
                        }
                        segment.SetProperty(TankSegment.Properties.Height, (DtmMethodsBase.DoubleParse(def.GetIniValue("TypU", "U_H" + number)) * unitFactor).ToString());
                        segmented.Items.Add(segment);
                    }
                    tank = segmented;
                    break;
                }
            }
            if ((tank != null) && (this.pageControl is TankEditSelection)) {
                this.navigator.tank = tank;
                (this.pageControl as TankEditSelection).SelectionChanged(tank);
                this.OnTankChanged(this);
            }
        }

        private void menFileOpen_Click(object sender, EventArgs e) {
            if (!base.arg.Context.PrivateDialogEnabled) {
                base.arg.Context.SpecificFunctionContext.FdtExclamationBox(base.arg.Dictionary.Text("26"));
            }
            else {
                this.openFile = new OpenFileDialog();
                this.openFile.AddExtension = true;
                this.openFile.DefaultExt = this.tankFileExtension;
                this.openFile.Filter = string.Format("Tank|*.{0};*.def", this.tankFileExtension);
                this.openFile.FileName = "";
                if (this.openFile.ShowDialog() == DialogResult.OK) {
                    if (Path.GetExtension(this.openFile.FileName) == ".def") {
                        this.loadDefConfig(this.openFile.FileName);
                    }
                    else {
                        this.loadConfig(this.openFile.FileName);
                    }
                }
            }
        }

        private void menFilePrint_Click(object sender, EventArgs e) {
            DtmMethodsBase p3Functions = DtmMethodsBase.GetFunctionsByNamespace(base.arg.Context.FunctionNameSpace);
            UnitList unitList = p3Functions.GetUnitList(base.arg);
            int unitNo = unitList.UnitNo(this.navigator.tank.Unit);
            double lengthFactor = unitList.ConvertUnit(1.0, unitNo, UnitList.GetUnitCodeFromHart(0x2d, base.arg.Context));
            double volumeFactor = (lengthFactor * lengthFactor * lengthFactor) * unitList.ConvertUnit(1.0, UnitList.GetUnitCodeFromHart(0x2b, base.arg.Context), this.navigator.Ltm.ScalingUnit);
            string format = "0." + new string('0', this.navigator.Ltm.ScalingFormat);
            Documentation devDoc = new Documentation();
            devDoc.SetEnv(base.arg.Variables, new Parameters(), base.arg.Context, base.arg.Dictionary);
            PrintDetails details = new PrintDetails();
            details.PrintDeviceData = false;
            details.Headline = base.arg.Dictionary.Text("3911");
            devDoc.TankDefinition((LinCurveDefinition) this.navigator.tank, unitList.Unit(this.navigator.Ltm.ScalingUnit), format, volumeFactor, details);
            bool viewerStarted = devDoc.StartViewer();
        }

        private void menFileSave_Click(object sender, EventArgs e) {
            if ((this.tankFile == null) || (this.tankFile == "")) {
                this.menFileSaveAs_Click(sender, e);
            }
            else {
                this.saveConfig(this.tankFile);
            }
        }

        private void menFileSaveAs_Click(object sender, EventArgs e) {
            if (!base.arg.Context.PrivateDialogEnabled) {
                base.arg.Context.SpecificFunctionContext.FdtExclamationBox(base.arg.Dictionary.Text("26"));
            }
            else {
                this.saveFile = new SaveFileDialog();
                this.saveFile.DefaultExt = this.tankFileExtension;
                this.saveFile.Filter = string.Format("Tank|*.{0}|Table|*.txt", this.tankFileExtension);
                if (this.saveFile.ShowDialog() == DialogResult.OK) {
                    if (Path.GetExtension(this.saveFile.FileName) == ".txt") {
                        this.saveTable(this.saveFile.FileName);
                    }
                    else {
                        this.tankFile = this.saveFile.FileName;
                        this.saveConfig(this.tankFile);
                    }
                }
            }
        }

        private void menuInsBox_Click(object sender, EventArgs e) {
            (this.editPage as TankEditSeg).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.box);
        }

        private void menuInsCone_Click(object sender, EventArgs e) {
            (this.editPage as TankEditSeg).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.cone);
        }

        private void menuInsCyl_Click(object sender, EventArgs e) {
            (this.editPage as TankEditSeg).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.cylinder);
        }

        private void menuInsPyr_Click(object sender, EventArgs e) {
            (this.editPage as TankEditSeg).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.pyramid);
        }

        private void saveConfig(string filename) {
            LinCurveDefinition.SaveObjectAsXml((LinCurveDefinition) this.navigator.tank, filename);
        }

        private void saveFile_FileOk(object sender, CancelEventArgs e) {
            if (sender is SaveFileDialog) {
                DialogResult result;
                SaveFileDialog dialog = sender as SaveFileDialog;
                string fileName = dialog.FileName;
                if (fileName == "") {
                    e.Cancel = true;
                }
                else if (File.Exists(fileName) && ((result = base.arg.Context.SpecificFunctionContext.FdtQuestionBox(base.arg.Dictionary.Text("jdoe_sId_120", fileName), MessageBoxButtons.YesNo)) == DialogResult.No)) {
                    e.Cancel = true;
                }
            }
        }

        private void saveTable(string filename) {
            FileInfo fileInfo = new FileInfo(filename);
            FileStream stream = fileInfo.Create();
            StreamWriter writer = new StreamWriter(stream);
            double lastLevel = double.MinValue;
            for (int i = 0; i < this.navigator.tank.Xp.Length; i++) {
                if (this.navigator.tank.Xp[i] < lastLevel) {
                    i = this.navigator.tank.Xp.Length;
                }
                else {
                    string text = this.navigator.tank.Xp[i].ToString("0.000").PadRight(13, ' ') + " " + this.navigator.tank.Yp[i].ToString("0.000");
                    text = text.Replace(",", ".");
                    writer.WriteLine(text);
                    lastLevel = this.navigator.tank.Xp[i];
                }
            }
            writer.Flush();
            writer.Close();
        }

        private void SetToolbar() {
            if (this.navigator.CurrentStep.Name == "segment") {
                this.toolInsertSeg.Visible = true;
                this.toolDeleteSeg.Visible = true;
                this.toolUpSeg.Visible = true;
                this.toolDownSeg.Visible = true;
                this.toolSepSeg.Visible = true;
            }
            else {
                this.toolInsertSeg.Visible = false;
                this.toolDeleteSeg.Visible = false;
                this.toolUpSeg.Visible = false;
                this.toolDownSeg.Visible = false;
                this.toolSepSeg.Visible = false;
            }
        }

        private void tools_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
            string tag;
            if ((e.Button.Tag != null) && ((tag = e.Button.Tag.ToString()) != null)) {
                switch (tag) {
                    case "segDelete":
                        (this.editPage as TankEditSeg).EditAction(TankEditSeg.EditActions.delete);
                        break;
                    case "segUp":
                        (this.editPage as TankEditSeg).EditAction(TankEditSeg.EditActions.moveUp);
                        break;
                    case "segDown":
                        (this.editPage as TankEditSeg).EditAction(TankEditSeg.EditActions.moveDown);
                        break;
                    case "openFile":
                        this.menFileOpen_Click(sender, e);
                        break;
                    case "print":
                        this.menFilePrint_Click(sender, e);
                        break;
                }
            }
        }
    }
}
