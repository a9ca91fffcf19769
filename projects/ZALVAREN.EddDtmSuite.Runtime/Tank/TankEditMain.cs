/*
 * Hosts a step-by-step tank editor. The navigator decides which edit page is current, loadPage
 * builds that page into panelEdit and redraws the pictures above it, and the page reports back
 * through its OnChanged, OnAction and OnValidation events. The tank definition lives in the tank
 * field and is read back from the page with GetData whenever the page reports a change or is
 * replaced, except right after new data was set from outside. Initialize must run before any page
 * is loaded, because loadPage and the file and print handlers read context and dictionary. File
 * commands write an XML definition or an X/Y text table, and read XML or an INI-style .def file
 * whose scaled values become a new definition passed to SetTankData.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Summary description for TankEditMain.
	/// </summary>
	public class TankEditMain : System.Windows.Forms.UserControl, GUI.IAssistentControl
	{
		/// <summary>
		/// Current tank definition. Each change report from the page replaces it through
		/// editPage.GetData, as does every loadPage run with init false, and SetTankData replaces
		/// it wholesale.
		/// </summary>
		private LinCurveDefinition tank;
		public GUI.AssiNavigator Navigator;
		/// <summary>
		/// Page currently docked in panelEdit, or null before the first loadPage; the segment
		/// toolbar commands cast it to TankEditSeg.
		/// </summary>
		private IEditPage editPage;
		private DtmContext context;
		private Text.TextProvider dictionary;
		private string tankFileExtension;
		/// <summary>
		/// Path chosen in the last Save As, empty when none; a plain Save writes here and falls
		/// back to Save As while it is empty. Opening a file leaves it unchanged.
		/// </summary>
		private string tankFile;
		/// <summary>
		/// Optional and set only by the three-argument Initialize; every use except the curve
		/// drawing in OnTankChanged checks it for null first.
		/// </summary>
		private ViewSettings viewSettings;
		/// <summary>
		/// Handed to the selection and result pages when loadPage creates them, so a change takes
		/// effect on the next page load.
		/// </summary>
		private bool onlySIUnitsAllowed;

		//*** Events ***
		public delegate bool Print(LinCurveDefinition tank, string sVolumnUnit, string sVolumnFormat, double dVolumnFactor);
		/// <summary>
		/// Raised by the print button with the current tank and the volume unit, format and factor
		/// of the result page; its return value is ignored.
		/// </summary>
		public event Print print;
		public delegate void OnFileSavedEvent(string filePath);
		/// <summary>
		/// Raised after Save or Save As has written the file, with the path that was written.
		/// </summary>
		public event OnFileSavedEvent OnFileSaved;
		private System.Windows.Forms.Panel panelPict;
		private System.Windows.Forms.Panel panelEdit;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.PictureBox pictureArea;
		private System.Windows.Forms.ToolBar tools;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton toolPrint;
		private System.Windows.Forms.ToolBarButton toolFile;
		private System.Windows.Forms.ContextMenu contextMenuFile;
		private System.Windows.Forms.MenuItem menFileOpen;
		private System.Windows.Forms.MenuItem menFileSave;
		private System.Windows.Forms.MenuItem menFileSaveAs;
		private System.Windows.Forms.OpenFileDialog openFile;
		private System.Windows.Forms.SaveFileDialog saveFile;
		private System.Windows.Forms.PictureBox picTank;
		private System.Windows.Forms.PictureBox picDetail;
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
		private System.Windows.Forms.Panel panelShadow;
		private System.Windows.Forms.Label labelInfo;
		private System.ComponentModel.IContainer components;

	
		/// <summary>
		/// InitializeComponent must run first because the toolbar built below takes imageList1 from
		/// it. context and dictionary are still null here, so the first navigator's argument
		/// carries nulls; SetTankData builds a new navigator from the values given to Initialize.
		/// </summary>
		public TankEditMain()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			editPage = null;
			// Extension without the dot, used for the filters and the default extension of both
			// file dialogs.
			tankFileExtension = "tank";
			tankFile = "";
			this.onlySIUnitsAllowed = false;

			// A TankDefinitionSt is the starting tank until a loaded or host-supplied one replaces
			// it.
			tank = new TankDefinitionSt();
			DtmLibrary.DtmMethodArgument dm = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(null, this.context, this.dictionary);
			Navigator = new TankAssiNavigator(dm);

			//--- Toolbar
      this.tools = new ToolBar();
			this.toolFile = new ToolBarButton();
			this.toolPrint = new ToolBarButton();
			this.contextMenuFile = new ContextMenu();
			this.menFileOpen = new MenuItem();
			this.menFileSave = new MenuItem();
			this.menFileSaveAs = new MenuItem();
			this.toolSepSeg = new ToolBarButton();
			this.toolInsertSeg= new ToolBarButton();
			this.contextMenuInsert = new System.Windows.Forms.ContextMenu();
			this.menuInsCyl = new System.Windows.Forms.MenuItem();
			this.menuInsBox = new System.Windows.Forms.MenuItem();
			this.menuInsCone = new System.Windows.Forms.MenuItem();
			this.menuInsPyr = new System.Windows.Forms.MenuItem();
			this.toolDeleteSeg= new System.Windows.Forms.ToolBarButton();
			this.toolUpSeg= new System.Windows.Forms.ToolBarButton();
			this.toolDownSeg = new System.Windows.Forms.ToolBarButton();
			// This order is the left-to-right order of the buttons; the separator and the four
			// segment buttons are shown or hidden together by OnTankAction.
			this.tools.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[]{toolPrint, toolFile, toolSepSeg,	toolInsertSeg, toolDeleteSeg, toolUpSeg, toolDownSeg});
			this.tools.ButtonSize = new System.Drawing.Size(20, 20);
			this.tools.DropDownArrows = true;
			// The ImageIndex values below index into this list as filled from the resources in
			// InitializeComponent.
			this.tools.ImageList = this.imageList1;
			this.tools.Location = new System.Drawing.Point(0, 0);
			this.tools.Name = "tools";
			this.tools.ShowToolTips = true;
			this.tools.Size = new System.Drawing.Size(702, 28);
			this.tools.TabIndex = 0;
			this.tools.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tools_ButtonClick);
			//-
			this.toolPrint.ImageIndex = 6;
			this.toolPrint.Tag = "print";
			this.toolPrint.ToolTipText = "Print";
			//-
			this.toolFile.DropDownMenu = this.contextMenuFile;
			this.toolFile.ImageIndex = 0;
			this.toolFile.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolFile.Tag = "file";
			this.toolFile.ToolTipText = "Datei";
			//--
			this.contextMenuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{this.menFileOpen, this.menFileSave, this.menFileSaveAs});
			//-
			this.menFileOpen.Index = 0;
			this.menFileOpen.Text = "Öfnen ...";
			this.menFileOpen.Click += new System.EventHandler(this.menFileOpen_Click);
			//-
			this.menFileSave.Index = 1;
			this.menFileSave.Text = "Speichern";
			this.menFileSave.Click += new System.EventHandler(this.menFileSave_Click);
			//-
			this.menFileSaveAs.Index = 2;
			this.menFileSaveAs.Text = "Speichern unter ...";
			this.menFileSaveAs.Click += new System.EventHandler(this.menFileSaveAs_Click);			
			//-
			this.toolSepSeg.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			//-
			this.toolInsertSeg.DropDownMenu = this.contextMenuInsert;
			this.toolInsertSeg.ImageIndex = 2;
			this.toolInsertSeg.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolInsertSeg.Tag = "segInsert";
			this.toolInsertSeg.ToolTipText = "Segment hinzufügen";
			//--
			this.contextMenuInsert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{this.menuInsCyl, this.menuInsBox, this.menuInsCone, this.menuInsPyr});
			//-
			this.menuInsCyl.Index = 0;
			this.menuInsCyl.Text = "Zylinder";
			this.menuInsCyl.Click += new System.EventHandler(this.menuInsCyl_Click);
			//-
			this.menuInsBox.Index = 1;
			this.menuInsBox.Text = "Quader";
			this.menuInsBox.Click += new System.EventHandler(this.menuInsBox_Click);
			//-
			this.menuInsCone.Index = 2;
			this.menuInsCone.Text = "Kegel";
			this.menuInsCone.Click += new System.EventHandler(this.menuInsCone_Click);
			//-
			this.menuInsPyr.Index = 3;
			this.menuInsPyr.Text = "Pyramide";
			this.menuInsPyr.Click += new System.EventHandler(this.menuInsPyr_Click);
			//-
			this.toolDeleteSeg.ImageIndex = 3;
			this.toolDeleteSeg.Tag = "segDelete";
			this.toolDeleteSeg.ToolTipText = "Segment Löschen";
			//-
			this.toolUpSeg.ImageIndex = 5;
			this.toolUpSeg.Tag = "segUp";
			this.toolUpSeg.ToolTipText = "Segment nach oben verschieben";
			//-
			this.toolDownSeg.ImageIndex = 4;
			this.toolDownSeg.Tag = "segDown";
			this.toolDownSeg.ToolTipText = "Segment nach unten verschieben";
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TankEditMain));
			this.panelPict = new System.Windows.Forms.Panel();
			this.labelInfo = new System.Windows.Forms.Label();
			this.picDetail = new System.Windows.Forms.PictureBox();
			this.picTank = new System.Windows.Forms.PictureBox();
			this.panelShadow = new System.Windows.Forms.Panel();
			this.lblHeader = new System.Windows.Forms.Label();
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.panelEdit = new System.Windows.Forms.Panel();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.openFile = new System.Windows.Forms.OpenFileDialog();
			this.saveFile = new System.Windows.Forms.SaveFileDialog();
			this.panelPict.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPict
			// 
			this.panelPict.BackColor = System.Drawing.Color.White;
			this.panelPict.Controls.Add(this.labelInfo);
			this.panelPict.Controls.Add(this.picDetail);
			this.panelPict.Controls.Add(this.picTank);
			this.panelPict.Controls.Add(this.panelShadow);
			this.panelPict.Controls.Add(this.lblHeader);
			this.panelPict.Controls.Add(this.pictureArea);
			this.panelPict.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelPict.Location = new System.Drawing.Point(0, 0);
			this.panelPict.Name = "panelPict";
			this.panelPict.Size = new System.Drawing.Size(702, 210);
			this.panelPict.TabIndex = 0;
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(12, 42);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(306, 54);
			this.labelInfo.TabIndex = 6;
			this.labelInfo.Text = "labelInfo";
			this.labelInfo.Visible = false;
			// 
			// picDetail
			// 
			this.picDetail.BackColor = System.Drawing.Color.White;
			this.picDetail.Location = new System.Drawing.Point(6, 30);
			this.picDetail.Name = "picDetail";
			this.picDetail.Size = new System.Drawing.Size(300, 170);
			this.picDetail.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picDetail.TabIndex = 4;
			this.picDetail.TabStop = false;
			// 
			// picTank
			// 
			this.picTank.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.picTank.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.picTank.Location = new System.Drawing.Point(372, 12);
			this.picTank.Name = "picTank";
			this.picTank.Size = new System.Drawing.Size(312, 184);
			this.picTank.TabIndex = 3;
			this.picTank.TabStop = false;
			// 
			// panelShadow
			// 
			this.panelShadow.BackColor = System.Drawing.Color.DarkGray;
			this.panelShadow.Location = new System.Drawing.Point(414, 18);
			this.panelShadow.Name = "panelShadow";
			this.panelShadow.Size = new System.Drawing.Size(264, 234);
			this.panelShadow.TabIndex = 5;
			// 
			// lblHeader
			// 
			this.lblHeader.AutoSize = true;
			this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeader.Location = new System.Drawing.Point(12, 12);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(49, 18);
			this.lblHeader.TabIndex = 2;
			this.lblHeader.Text = "Header";
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureArea.Location = new System.Drawing.Point(0, 0);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(702, 210);
			this.pictureArea.TabIndex = 1;
			this.pictureArea.TabStop = false;
			// 
			// panelEdit
			// 
			this.panelEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelEdit.Location = new System.Drawing.Point(0, 210);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(702, 240);
			this.panelEdit.TabIndex = 1;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// saveFile
			// 
			this.saveFile.DefaultExt = "xml";
			this.saveFile.OverwritePrompt = false;
			this.saveFile.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFile_FileOk);
			// 
			// TankEditMain
			// 
			this.Controls.Add(this.panelEdit);
			this.Controls.Add(this.panelPict);
			this.Name = "TankEditMain";
			this.Size = new System.Drawing.Size(702, 450);
			this.Resize += new System.EventHandler(this.TankEditMain_Resize);
			this.panelPict.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Vom Benutzer geschriebener Code
		/// <summary>
		/// Übernimmt Laufzeitkontext und Textspeicher und setzt die Texte
		/// der Toolbar und ihrer Menüs.
		/// Muss vor jeder View-Verwendung aufgerufen werden.
		/// </summary>
		/// <param name="context">Auf den jeweiligen aktuellen Baum bezogener DTM-Laufzeitkontext</param>
		/// <param name="dictionary">DTM-Laufzeittextspeicher zur Texterkennung staatisch und parametrierbarer Texte in allen fest verfrachteten und fallweise verfügbaren Sprachen</param>
		public void Initialize(DtmContext context, Text.TextProvider dictionary)
		{
			// Stored before anything else because every later page load passes dictionary to the
			// page and builds the bitmap folder from context.DtmPath.
			this.context = context;
			this.dictionary = dictionary;

			toolFile.ToolTipText	= dictionary.Text("6344");
			toolPrint.ToolTipText	=	dictionary.Text("29010");

			toolInsertSeg.ToolTipText	= dictionary.Text("userA_sId_86");
			toolDeleteSeg.ToolTipText	= dictionary.Text("userA_sId_87");
			toolUpSeg.ToolTipText	= dictionary.Text("userA_sId_88");
			toolDownSeg.ToolTipText	= dictionary.Text("userA_sId_89");
			menuInsCyl.Text = dictionary.Text("userA_sId_68");
			menuInsBox.Text = dictionary.Text("userA_sId_66");
			menuInsCone.Text = dictionary.Text("userA_sId_67");
			menuInsPyr.Text = dictionary.Text("userA_sId_69");

			menFileOpen.Text = dictionary.Text("userA_sId_90");
			menFileSave.Text = dictionary.Text("35");
			menFileSaveAs.Text = dictionary.Text("userA_sId_91");

			// Print stays off until loadPage shows the result step; when OnLanguageChanged calls
			// this again, its following loadPage turns print back on only on that step.
			this.toolPrint.Enabled = false;
		}

		/// <summary>
		/// Wie Initialize(context, dictionary), übernimmt zusätzlich
		/// die Ansichtseinstellungen
		/// </summary>
		/// <param name="context">Auf den jeweiligen aktuellen Baum bezogener DTM-Laufzeitkontext</param>
		/// <param name="dictionary">DTM-Laufzeittextspeicher zur Texterkennung staatisch und parametrierbarer Texte in allen fest verfrachteten und fallweise verfügbaren Sprachen</param>
		/// <param name="viewSettings">Ansichtseinstellungen</param>
		public void Initialize(DtmContext context, Text.TextProvider dictionary, ViewSettings viewSettings)
		{
			Initialize(context, dictionary);
			this.viewSettings = viewSettings;
		}


		/// <summary>
		/// Springt  einen Navigationsschritt vorwärts
		/// </summary>
		public void NextStep()
		{		
			// The navigator receives the tank as last stored, which OnTankChanged keeps current.
			// On a non-zero result the page is rebuilt with init false, so the outgoing page's
			// data is read back first, and listeners are told; on zero nothing here changes.
			if (Navigator.NextStep(tank) != 0)
			{
				loadPage(false);

				if (this.OnStepChanged != null)
					this.OnStepChanged(this, new System.EventArgs());
			}
		}
		
		
		/// <summary>
		/// Springt einen Navigationsschritt rückwärts
		/// </summary>
		public void PrevStep()
		{
			// Unlike NextStep, the page is always rebuilt and the event always raised, whatever
			// PrevStep did.
			Navigator.PrevStep();
			loadPage(false);
						
			if (this.OnStepChanged != null)
				this.OnStepChanged(this, new System.EventArgs());
		}


		/// <summary>
		/// Gibt die Informationen des aktuellen Navigationsschritts zurück
		/// </summary>
		public GUI.AssiStep CurrentStepInfo
		{
			// Read from whichever navigator is current; after SetTankData this is the new
			// navigator.
			get { return Navigator.CurrentStepInfo; }
		}
		
		
		/// <summary>
		/// Gibt die Toolbar zurück
		/// </summary>
		/// <returns>Toolbar</returns>
		public ToolBar GetToolbar()
		{
			return this.tools;
		}
		
		
		/// <summary>
		/// Gibt die minimale Größe zurück
		/// </summary>
		public System.Drawing.Size MinimumSize
		{
			// Fixed value, independent of the page shown.
			get {return new System.Drawing.Size(618, 375);}
		}
		
		
		/// <summary>
		/// Aufgerufen nach Navigationsschritt vorwärts oder rückwärts
		/// </summary>
		public event EventHandler OnStepChanged;

		
		/// <summary>
		/// Lädt die Tankdaten neu (diese könnten später nachgeladen sein)
		/// </summary>
		public void SetTankData()
		{
			 // init true keeps the tank field as it is instead of reading the displayed page's
			 // data back over it.
			 loadPage(true);
		}


		/// <summary>
		/// Übergibt neue Tankdaten an den Assistenten
		/// </summary>
		/// <param name="newTank">Neuer Tank</param>
		public void SetTankData(LinCurveDefinition newTank)
		{
			// A fresh navigator is built around the new tank so no step state of the old one
			// carries over; loadPage runs with init true so the old page's GetData cannot
			// overwrite the new tank.
			tank = newTank;
			DtmLibrary.DtmMethodArgument dm = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(null, this.context, this.dictionary);
			Navigator = new TankAssiNavigator(dm);
			Navigator.Initialize(tank);
			loadPage(true);
			if (this.OnStepChanged != null)
				this.OnStepChanged(this, new System.EventArgs());
		}


    /// <summary>
    /// Gibt den aktuellen Tank zurück 
    /// </summary>
    public LinCurveDefinition TankData
    {
      get { return tank; }
    }


    /// <summary>
    /// Lädt die aktuelle Bearbeitungsseite
    /// </summary>
    /// <param name="init">True bei Neuladen der Page</param>
    private void loadPage(bool init)
    {
      // Print is switched off first and enabled again only in the result case below.
      this.toolPrint.Enabled = false;
      if (editPage != null)
      {
        // With init false the outgoing page holds the newest edits, so they are copied into tank
        // before the page is dropped; with init true the tank just set from outside wins.
        if (!init)
          tank = editPage.GetData();
        this.panelEdit.Controls.Remove((Control)editPage);
        editPage = null;
      }

      menFileOpen.Visible = false;
      // The step's Control string selects the page class; the sphere step also uses
      // TankEditCenter. File Open is visible only while the selection page is shown.
      switch (Navigator.CurrentStep.Control)
      {
        case "TankEditSelection":
          menFileOpen.Visible = true;
          editPage = new TankEditSelection();
          ((TankEditSelection)editPage).OnlySIUnitsAllowed = OnlySIUnitsAllowed;
          break;
        case "TankEditCap":
          editPage = new TankEditCap();
          break;	
        case "TankEditCenter":
          editPage = new TankEditCenter();
          break;	
        case "TankEditSphere":
          editPage = new TankEditCenter();
          break;	
        case "TankEditAdjustment":
          editPage = new TankEditAdjustment();
          break;	
        case "TankEditSegment":
          editPage = new TankEditSeg();
          break;	
        case "TankEditResult":
          editPage = new TankEditResult();
          ((TankEditResult)editPage).OnlySIUnitsAllowed = OnlySIUnitsAllowed;
          this.toolPrint.Enabled = true;
          break;
      }

      Control cnt = (Control)editPage;
      this.panelEdit.SuspendLayout();
      this.panelEdit.Controls.Add(cnt);
      cnt.Name = "edit";
      cnt.Dock = DockStyle.Fill;

      // Edits, actions and validity changes from the new page come back through these three
      // handlers.
      editPage.OnChanged += new TankEditBase.OnChangedEventHandler(OnTankChanged);
      editPage.OnAction += new TankEditBase.OnActionEventHandler(OnTankAction);
      editPage.OnValidation += new TankEditBase.OnValidationEventHandler(editPage_OnValidation);
      // The page gets the tank, the current step and the bitmap folder, which Path.Combine makes
      // into DtmPath followed by bitmaps\tankedit\.
      editPage.Initialize(tank, Navigator.CurrentStep,	Path.Combine(context.DtmPath, "bitmaps\\tankedit\\"), dictionary);

      lblHeader.Text = editPage.Label;

      this.panelEdit.ResumeLayout();

      // The tank is initialized before any picture is drawn from it, as OnTankChanged also does.
      tank.Initialize();
      // Geometric tanks are drawn here; any other definition goes to OnTankChanged, which draws it
      // as a SimpleLinCurve graph.
      if (tank is TankDefinitionBase)
      {
        TankPict pic = new TankPict((TankDefinitionBase)tank, picTank.Width, picTank.Height);
        if (viewSettings != null)
          pic.HighlightColor = viewSettings.TreeColor;

        // On the result step picTank shows the page's own bitmap at picTank's size and the detail
        // picture is hidden; labelInfo appears only when context reports that communication is
        // possible.
        if (Navigator.CurrentStep.Control == "TankEditResult")
        {
          pictureArea.Image = null;
          picDetail.Image   = null;
          picDetail.Visible = false;
          pictureArea.Visible = true;
          picTank.Visible = true;
          panelShadow.Visible = true;
          picTank.Image    = editPage.GetBitmap(picTank.Width, picTank.Height);

          if (context.CommunicationPossible)
          {
            labelInfo.Text = dictionary.Text("userA_sId_488");
            labelInfo.Visible = true;
          }
          else
            labelInfo.Visible = false;
        }
        else
        {
          // On every other step the detail box shows the page's bitmap and picTank shows the whole
          // tank, with the part given by the page's Highlight drawn in the highlight color.
          pictureArea.Image = null;
          picDetail.Image   = editPage.GetBitmap();
          picDetail.Visible = true;
          pictureArea.Visible = true;
          picTank.Visible = true;
          panelShadow.Visible = true;
          picTank.Image = pic.GetBitmap(editPage.Highlight);
          labelInfo.Visible = false;
        }
      }
      else
        OnTankChanged(this);
    }
		
		
		/// <summary>
		/// Implementierung des Events OnLanguageChanged
		/// </summary>
		/// <param name="dictionary">Übergibt den Text-Provider der TankDictionaries</param>
    public void OnLanguageChanged(Text.TextProvider dictionary)
    {
      // The new dictionary is stored, toolbar and menu texts are set again, and the page is
      // rebuilt with init false so edits survive while the page takes the new texts.
      this.dictionary = dictionary;
      Initialize(context, dictionary);
      loadPage(false);
    }


    /// <summary>
    /// Eingaben von Benutzer erfolgen
    /// </summary>
    private void OnTankChanged(object sender)
    {
      // Called by the page on each edit and directly by loadPage; reading the data back keeps tank
      // in step with the page, so saving, printing and TankData see the edit.
      tank = editPage.GetData();
      tank.Initialize();

      picDetail.Image   = editPage.GetBitmap();
      if (tank is TankDefinitionBase)
      {
        TankPict pic = new TankPict((TankDefinitionBase)tank, picTank.Width, picTank.Height);
        if (viewSettings != null)
          pic.HighlightColor = viewSettings.TreeColor;
        picTank.Image = pic.GetBitmap(editPage.Highlight);
      }
      else
      {
        // For a non-geometric definition the detail and background pictures get blank 10x10
        // bitmaps and picTank shows the X/Y curve, with SelectedIndex passed along.
        picDetail.Image   = new Bitmap(10, 10);
        pictureArea.Image = new Bitmap(10, 10);
        picTank.Image  = GUI.Util.LintabGraph.GetBitmap(((SimpleLinCurve)tank).Xp,
          ((SimpleLinCurve)tank).Yp, picTank.Width, picTank.Height, ((SimpleLinCurve)tank).SelectedIndex, this.viewSettings.LinearisationBackgroundColorStandard);
      }
    }


		/// <summary>
		/// Actionhandler: Aktionen der Bearbeitungsseite steuern Toolbar und Bilddarstellung
		/// </summary>
    /// <param name="action">Action, ausgelöst von child</param>
    private void OnTankAction(object sender, string action)
    {
      // Action strings come from the page; any string not listed here is ignored.
      switch (action)
      {
          // Menü für Standardtank
        case "StandardMenu":
          // StandardMenu hides the separator and all four segment buttons; SegEditMenu shows them
          // again.
          toolInsertSeg.Visible = false;
          toolDeleteSeg.Visible = false;
          toolUpSeg.Visible = false;
          toolDownSeg.Visible = false;
          toolSepSeg.Visible = false;
          break;

          // Menü für Segmenttank
        case "SegEditMenu":
          toolInsertSeg.Visible = true;
          toolDeleteSeg.Visible = true;
          toolUpSeg.Visible = true;
          toolDownSeg.Visible = true;
          toolSepSeg.Visible = true;
          break;

          // Bild-Balken neu zeichnen
        case "RedrawPicture":
          // Same drawing as in loadPage but without changing visibility; the first else belongs to
          // the result-step test, the second to the TankDefinitionBase test. Resize also redraws
          // through here.
          if (tank is TankDefinitionBase)
            if (Navigator.CurrentStep.Control == "TankEditResult")
              picTank.Image    = editPage.GetBitmap(picTank.Width, picTank.Height);
            else
            {
              picDetail.Image      = editPage.GetBitmap();
              TankPict pic = new TankPict((TankDefinitionBase)tank, picTank.Width, picTank.Height);
              if (viewSettings != null)
                pic.HighlightColor = viewSettings.TreeColor;
              picTank.Image    = pic.GetBitmap(editPage.Highlight);
            }
          else
          {
            picDetail.Image   = new Bitmap(10, 10);
            pictureArea.Image = new Bitmap(10, 10);
            // Here the curve background is read from ViewSettings.xml under the DTM path on each
            // redraw instead of from the viewSettings field, and no selected index is passed.
            ViewSettings settings = ViewSettings.LoadFromFile(context.DtmPath + "\\xml\\ViewSettings.xml");
            System.Drawing.Color linBackColor= settings.LinearisationBackgroundColorStandard;
            picTank.Image = GUI.Util.LintabGraph.GetBitmap(((SimpleLinCurve)tank).Xp,
              ((SimpleLinCurve)tank).Yp, picTank.Width, picTank.Height, linBackColor);
          }
          break;
      }
    }

    /// <summary>
    /// Reagiert auf die validierung der EditPage.
    /// Ist die Seite nicht Valide, dann wird der NextStep Button an der Toolbar deaktiviert
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="valid"></param>
    private void editPage_OnValidation(object sender, bool valid)
    {
      // Marks the current step valid or invalid, then raises OnStepChanged so the host can re-read
      // CurrentStepInfo and enable or disable its next-step control.
      Navigator.CurrentStepInfo.DataValid = valid;
      if (this.OnStepChanged != null)
        this.OnStepChanged(this, new System.EventArgs());
		}


    /// <summary>
    /// Menüpunkt Datei - Öfnen
    /// </summary>
    private void menFileOpen_Click(object sender, EventArgs e)
    {
      // Each file command first checks that private dialogs are enabled; if not, the dictionary
      // text "26" is shown in an exclamation box and nothing else happens.
      if (!context.PrivateDialogEnabled)  { context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26")); return; }

      openFile.AddExtension = true;
      openFile.DefaultExt = tankFileExtension;
      // With extension "tank" the filter is "Tank|*.tank;*.def", so both formats appear in one
      // entry.
      openFile.Filter = string.Format("Tank|*.{0};*.def", tankFileExtension);
      openFile.FileName = "";
      if (openFile.ShowDialog() == DialogResult.OK)
      {
        // ".def" goes to the INI reader and any other extension is read as XML; tankFile is not
        // updated, so a following Save still asks for a path unless Save As was used before.
        if (Path.GetExtension(openFile.FileName) == ".def")
          loadDefConfig(openFile.FileName);
        else
          loadConfig(openFile.FileName);
      }
    }
		
		
    /// <summary>
    /// Menüpunkt Datei - Speichern
    /// </summary>
    private void menFileSave_Click(object sender, EventArgs e)
    {
      if (!context.PrivateDialogEnabled)  { context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26")); return; }

      if (tankFile == "") menFileSaveAs_Click(sender, e);
      else
      {
        // The remembered path's extension picks the format: ".txt" writes the text table, anything
        // else the XML definition.
        if (Path.GetExtension(tankFile)==".txt")
          saveTable(tankFile);
        else
          saveConfig(tankFile);
        if (this.OnFileSaved != null)
          this.OnFileSaved(tankFile);
      }
    }
		
		
    /// <summary>
    /// Menüpunkt Datei - Speichern unter
    /// </summary>
    private void menFileSaveAs_Click(object sender, EventArgs e)
    {
      if (!context.PrivateDialogEnabled)  { context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26")); return; }

      // The filter offers two entries, *.tank and *.txt, and "tank" is the default extension for a
      // name typed without one.
      saveFile.DefaultExt = tankFileExtension;
      saveFile.Filter = string.Format("Tank|*.{0}|Table|*.txt", tankFileExtension);
      // OverwritePrompt is off in the designer; saveFile_FileOk asks about existing files instead
      // and can keep the dialog open.
      if (saveFile.ShowDialog() == DialogResult.OK)
      {
        // The chosen name is remembered even for a table, so a later plain save writes a table
        // to that .txt path again.
        tankFile = saveFile.FileName;
        if (Path.GetExtension(tankFile)==".txt")
          saveTable(tankFile);
        else
          saveConfig(tankFile);
        if (this.OnFileSaved != null)
          this.OnFileSaved(tankFile);
      }
    }
		
		
    /// <summary>
    /// Speichert die Tankdaten in ein Txt-file im Format der Linearisierungstabelle für
    /// Linearisierungs-DTM's  (XMLX für Linearisierung Level PLICSCOM-X)
    /// </summary>
    /// <param name="filename"></param>
    private void saveTable(string filename)
    {
      // fi.Create creates or truncates the file; closing the writer at the end also closes this
      // stream.
      FileInfo fi = new FileInfo(filename);
      FileStream fo = fi.Create();
      StreamWriter sr = new StreamWriter(fo);
      // previous starts at the lowest double so the first point is always written.
      double previous = double.MinValue;
      // Points are written in order up to the first X smaller than the one before; setting i to
      // the length ends the loop, dropping that point and all after it. Equal X values are still
      // written.
      for (int i=0; i<tank.Xp.Length; i++)
        if (tank.Xp[i]<previous)
          i=tank.Xp.Length;
        else
        {
          // Each line is X padded to 13 characters, a space, then Y, both with three decimals in
          // the current culture; X 1.5 and Y 20 give "1.500", eight spaces, a space and "20.000".
          string str = tank.Xp[i].ToString("0.000").PadRight(13,' ') + " " + tank.Yp[i].ToString("0.000");
          sr.WriteLine(str);
          previous = tank.Xp[i];
        }
      sr.Flush();
      sr.Close();
		}
		
		
    /// <summary>
    /// Speichert die Tankdaten in einem xml-File
    /// </summary>
    private void saveConfig(string filename)
    {
      // Writes the whole current definition, whatever its subtype, through the LinCurveDefinition
      // XML helper.
      LinCurveDefinition.SaveObjectAsXml(tank, filename);
    }
		
		
    /// <summary>
    /// Liest die Tankdaten aus einem xml-File
    /// </summary>
    private void loadConfig(string filename)
    {
      LinCurveDefinition newTank = LinCurveDefinition.ReadObjectFromXml(filename);
      // A null result leaves tank and page untouched; otherwise SetTankData builds a new navigator
      // for the loaded tank.
      if (newTank!=null)
        this.SetTankData(newTank);
    }


		/// <summary>
		/// Fängt die Events der Toolbar und des Kontextmenüs der Toolbar ab.
		/// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void tools_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
    {
      // Buttons are told apart by their Tag string; "file" and "segInsert" have no case because
      // their drop-down menus carry those commands.
      switch (e.Button.Tag.ToString())
      {
        // These casts expect the segment page to be the current page.
        case "segDelete": ((TankEditSeg)editPage).EditAction(TankEditSeg.EditActions.delete); break;
        case "segUp":     ((TankEditSeg)editPage).EditAction(TankEditSeg.EditActions.moveUp); break;
        case "segDown":   ((TankEditSeg)editPage).EditAction(TankEditSeg.EditActions.moveDown); break;
        case "print":
          
          if (!context.PrivateDialogEnabled)  { context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26")); return; }

          if (print != null)
          {
            // Off the result page the host gets empty unit and format strings and a factor of 1.
            string volunitname="", volumnformat="";
            double volumfactor=1;
            if (editPage is TankEditResult)
            {
              TankEditResult tankeditresult = editPage as TankEditResult;
              volunitname   = tankeditresult.VolumnUnit;
              volumnformat  = tankeditresult.VolumnFormat;
              volumfactor   = tankeditresult.VolumnFactor;
            }
            print(tank, volunitname, volumnformat, volumfactor);
          }
          break;
      }
		}
		
		
    /// <summary>
    /// Behandelt die Befehle des Kontextmenüs der Toolbar
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void menuInsBox_Click(object sender, System.EventArgs e)
    {((TankEditSeg)editPage).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.box);}
    /// <summary>
    /// Each insert entry adds a segment of one shape through the segment page, which has to be
    /// current for the cast to succeed.
    /// </summary>
    private void menuInsCone_Click(object sender, System.EventArgs e)
    {((TankEditSeg)editPage).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.cone);}
    private void menuInsCyl_Click(object sender, System.EventArgs e)
    {((TankEditSeg)editPage).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.cylinder);}
    private void menuInsPyr_Click(object sender, System.EventArgs e)
    {((TankEditSeg)editPage).EditAction(TankEditSeg.EditActions.add, TankSegment.TankSegmentType.pyramid);}
			
			
    /// <summary>
    /// Passt die Bilder an neue Festermaße an
    /// </summary>
    private void TankEditMain_Resize(object sender, System.EventArgs e)
    {
      // Panel "picTank" maximal gross machen und am finalen Panel zentrieren
      picTank.Anchor = AnchorStyles.None;
      // Height fills the panel less 26 pixels and width is 1.2 times that; above half the panel
      // width less 60 the width is capped and height recomputed. At 702x210: height 184, width
      // (int)220.8 = 220, cap 291, so 220x184 stays.
      picTank.Height = panelPict.Height - 26;
      picTank.Width = (int)(picTank.Height * 1.2);
      if (picTank.Width>panelPict.Width/2-60)
      {
        picTank.Width = panelPict.Width/2-60;
        picTank.Height = (int)(picTank.Width / 1.2);
      }
      // The picture starts at the panel's horizontal middle and is centered vertically one pixel
      // high: (210 - 184) / 2 - 1 = 12.
      picTank.Left = panelPict.Width / 2;
      picTank.Top = (panelPict.Height - picTank.Height) / 2-1;

      // The shadow panel takes picTank's size and sits 5 pixels right and below it.
      panelShadow.Anchor = AnchorStyles.None;
      panelShadow.Width = picTank.Width;
      panelShadow.Height = picTank.Height;
      panelShadow.Top = picTank.Top+5;
      panelShadow.Left = picTank.Left+5;
      
      // Before the first page load there is nothing to draw, so the redraw is skipped.
      if (editPage!=null)
        this.OnTankAction(sender, "RedrawPicture");
    }


    /// <summary>
    /// Fängt das FileOk-Event des saveFile DialogFenster ab 
    /// </summary>
    /// <param name="sender">Sendendes Objekt</param>
    /// <param name="e">Opertaions-Event</param>
    private void saveFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (sender is SaveFileDialog)
      {
        SaveFileDialog sfd = sender as SaveFileDialog;
        string pfad = sfd.FileName;
        // Cancelling FileOk keeps the dialog open: an empty name is refused, and for an existing
        // file the user is asked with text "userB_sId_120" and the path, where No returns to the
        // dialog.
        if (pfad == "")
          e.Cancel = true;

        else if (File.Exists(pfad))
        {
          DialogResult result = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("userB_sId_120", pfad), MessageBoxButtons.YesNo);
          if (result == DialogResult.No) e.Cancel = true;
        }
      }
    }


    /// <summary>
    /// Liest die Tankdaten aus einem def-File
    /// </summary>
    private void loadDefConfig(string filename)
    {
      // Values are looked up by section and key; each numeric value is parsed with DtmMethodsBase
      // and multiplied by iUnitFactor.
      IniFile def = new IniFile(filename);
      StreamReader sr = new StreamReader(filename);
      // Factor 1 and an empty unit remain when T_Meh holds none of the listed codes.
      int iUnitFactor = 1;
      TankDefinitionBase newTank = null;
      bool isSegSquare = false;
      int iSegments = 0;
      TankSegment newSeg = null;
      string unit="";

      // Tankeinheit holen
      switch (def.GetIniValue("Tank","T_Meh"))
      {
          // Codes "1" and "11" also scale every length: with "1" a B_DI of 150 becomes InnerDia
          // 1500 with unit "mm", with "11" it becomes 450 with unit "ft".
          case "0": unit="m"; break;
          case "1": unit="mm"; iUnitFactor=10; break;
          case "2": unit="mm"; break;
          case "3": unit="ft"; break;
          case "4": unit="in"; break;
          case "11": unit="ft"; iUnitFactor=3; break;
      }
      
      // Tankart holen
      switch (def.GetIniValue("Tank","T_Typ"))
      {
        // Types 1 and 2 read the same TypSL keys: wall thickness, top end "A", bottom end "C",
        // inner diameter, central height, AbglHe_0 and AbglHe_100; B_DI is copied to both ends as
        // well as the body.
        case "1":
          TankDefinitionSt newStTank = new TankDefinitionSt();
          newStTank.WallThk = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd"))*iUnitFactor;
          newStTank.top = loadTankEnd(def, "A", iUnitFactor);
          newStTank.top.InnerDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI"))*iUnitFactor;
          newStTank.InnerDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI"))*iUnitFactor;
          newStTank.CentralHeight = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_ZH"))*iUnitFactor;
          newStTank.bottom = loadTankEnd(def, "C", iUnitFactor);
          newStTank.bottom.InnerDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI"))*iUnitFactor;
          newStTank.AbglHe_0 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL","H_0"))*iUnitFactor;
          newStTank.AbglHe_100 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL","H_100"))*iUnitFactor;
          newStTank.Unit = unit;

          newTank = newStTank;
          break;
        
        case "2":
          TankDefinitionLy newLyTank = new TankDefinitionLy();
          newLyTank.WallThk = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd"))*iUnitFactor;
          // The angle is taken as read, without the unit factor.
          newLyTank.Angle = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "N_W"));
          newLyTank.top = loadTankEnd(def, "A", iUnitFactor);
          newLyTank.top.InnerDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI")) * iUnitFactor;
          newLyTank.InnerDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI"))*iUnitFactor;
          newLyTank.CentralHeight = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_ZH"))*iUnitFactor;
          newLyTank.bottom = loadTankEnd(def, "C", iUnitFactor);
          newLyTank.bottom.InnerDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "B_DI"))*iUnitFactor;
          newLyTank.AbglHe_0 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL","H_0"))*iUnitFactor;
          newLyTank.AbglHe_100 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL","H_100"))*iUnitFactor;
          newLyTank.Unit = unit;

          newTank = newLyTank;
          break;
        
        // Type 3 reads only the inner diameter and the two AbglHe values, from section TypK.
        case "3":
          TankDefinitionSphere newSphTank = new TankDefinitionSphere();
          newSphTank.InnerDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypK", "B_DI"))*iUnitFactor;
          newSphTank.AbglHe_0 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypK","H_0"))*iUnitFactor;
          newSphTank.AbglHe_100 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypK","H_100"))*iUnitFactor;
          newSphTank.Unit = unit;

          newTank = newSphTank;
          break;

        case "4":
          TankDefinitionSegment newSegTank = new TankDefinitionSegment();
          // U_QS "1" selects square sections (box and pyramid), anything else round ones (cylinder
          // and cone); U_N gives how many numbered sections follow.
          isSegSquare = def.GetIniValue("TypU","U_QS")=="1";
          iSegments = DtmLibrary.DtmMethodsBase.IntParse(def.GetIniValue("TypU","U_N"));
          newSegTank.AbglHe_0 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","H_0"))*iUnitFactor;
          newSegTank.AbglHe_100 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","H_100"))*iUnitFactor;

          // Keys carry a two-digit index starting at 1, so section 3 reads U_Typ03, U_DB03, U_H03
          // and so on; a U_N of 0 or less leaves the segment list empty.
          for(int i=1; i<=iSegments; i++)
          {
            switch (def.GetIniValue("TypU","U_Typ"+i.ToString("00")))
            {
              case "1":
                if (isSegSquare)
                {
                  newSeg = new TankSegmentBox();
                  // Segment properties are set as strings, so each scaled value is formatted with
                  // ToString in the current culture.
                  newSeg.SetProperty(TankSegment.Properties.BottomWidth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DB"+i.ToString("00")))*iUnitFactor).ToString());
                  newSeg.SetProperty(TankSegment.Properties.BottomDepth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DBZ"+i.ToString("00")))*iUnitFactor).ToString());
                }
                else
                {
                  newSeg = new TankSegmentCylinder();
                  newSeg.SetProperty(TankSegment.Properties.BottomWidth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DB"+i.ToString("00")))*iUnitFactor).ToString());
                }
                break;
              
              // Codes 2 and 3 both produce a tapered section with separate bottom and top sizes.
              case "2":
              case "3":
                if (isSegSquare)
                {
                  newSeg = new TankSegmentPyramid();
                  newSeg.SetProperty(TankSegment.Properties.BottomWidth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DB"+i.ToString("00")))*iUnitFactor).ToString());
                  newSeg.SetProperty(TankSegment.Properties.TopWidth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DT"+i.ToString("00")))*iUnitFactor).ToString());
                  newSeg.SetProperty(TankSegment.Properties.BottomDepth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DBZ"+i.ToString("00")))*iUnitFactor).ToString());
                  newSeg.SetProperty(TankSegment.Properties.TopDepth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DTZ"+i.ToString("00")))*iUnitFactor).ToString());
                }
                else
                {
                  newSeg = new TankSegmentCone();
                  newSeg.SetProperty(TankSegment.Properties.BottomWidth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DB"+i.ToString("00")))*iUnitFactor).ToString());
                  newSeg.SetProperty(TankSegment.Properties.TopWidth, (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_DT"+i.ToString("00")))*iUnitFactor).ToString());
                }
                break;
              default:
                continue;
            }
            // A section code other than 1, 2 or 3 is skipped above.
            newSeg.SetProperty(TankSegment.Properties.Height,    (DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypU","U_H"+i.ToString("00")))*iUnitFactor).ToString());
            // Only sections with a matched code reach here, so Items keeps their file order with
            // unknown codes left out.
            newSegTank.Items.Add(newSeg);
          }
          newTank = newSegTank;
          break;

        // Type 5, like any unknown type, leaves newTank null, so nothing is loaded.
        case "5":
          break;
      }

      // A recognised type replaces the current tank through SetTankData, which also builds a new
      // navigator; tankFile stays unchanged.
      if (newTank!=null)
        SetTankData(newTank);
    }
		
		
    /// <summary>
    /// Erzeugt ein neues TankEnd aus dem ini-Datei
    /// </summary>
    /// <param name="def">geöfnete Ini-Datei</param>
    /// <param name="sSegmentChar">Segmentvariable A oder C</param>
    /// <returns>TankEnd-Objekt nach Angaben des jeweiligen Segments</returns>
    private TankEnd loadTankEnd(IniFile def, string sSegmentChar, int iUnitFactor)
    {
      TankEnd newTE = null;
      // The code is read from "A_Typ" or "C_Typ" and trimmed; a code matching no case leaves the
      // result null.
      switch(def.GetIniValue("TypSL", sSegmentChar+"_Typ").Trim())
      {
        case "0": newTE = new TankEndFlat(); break;
        case "1": newTE = new TankEndSpheric(); break;
        case "2": newTE = new TankEndCone(); break;
        case "3": newTE = new TankEndKloepper(); break;
        case "4": newTE = new TankEndKorbbogen(); break;
        case "5": newTE = new TankEndSlope(); break;

        // Codes 6 and 7 both give a TankEndDin6608.
        case "6":
        case "7": newTE = new TankEndDin6608(); break;
      }

      // The tests below are independent, so an end passing more than one receives each matching
      // set of values; every rounded end also reads the shared wall thickness Wd.
      if (newTE is TankEndRounded)
      {
        ((TankEndRounded)newTE).H1 = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar+"_H1"))*iUnitFactor;
        ((TankEndRounded)newTE).WallThk = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", "Wd"))*iUnitFactor;
      }

      // Spheric and flat ends take their height from the _H key, slope and cone ends from _HS; the
      // cone also gets its end diameter from _DE.
      if ((newTE is TankEndSpheric) || (newTE is TankEndFlat))
        newTE.Height = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar+"_H"))*iUnitFactor;

      if (newTE is TankEndSlope)
        newTE.Height = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar+"_HS"))*iUnitFactor;

      if (newTE is TankEndCone)
      {
        newTE.Height = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar+"_HS"))*iUnitFactor;
        ((TankEndCone)newTE).EndDia = DtmLibrary.DtmMethodsBase.DoubleParse(def.GetIniValue("TypSL", sSegmentChar+"_DE"))*iUnitFactor;
      }

      // The caller sets InnerDia on the returned end itself.
      return newTE;
    }
    /// <summary>
    /// Gibt den Boolschen Wert für "Tank only works with SI-units" zurück bzw. setzt ihn
    /// </summary>
    public bool OnlySIUnitsAllowed
    {
      // Not checked when set; the value reaches only pages that loadPage creates afterwards.
      get { return onlySIUnitsAllowed; }
      set { onlySIUnitsAllowed = value; }
    }
  }
  #endregion
}
