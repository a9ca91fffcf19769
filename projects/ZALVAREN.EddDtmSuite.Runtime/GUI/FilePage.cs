/*
 * A wizard page that gets XML for the "HwExchange" action, either from a file the user picks or
 * from the navigator's FileXmlData, checks it against the connected device and then starts the
 * exchange. initPage sets the texts for the navigator mode. In file mode button1_Click loads the
 * file and checks its root element; in internet mode initPage takes FileXmlData at once. Both
 * routes end in checkXmlData, which may rewrite downloadXml, fills the comparison list and sets
 * BlockStepForward. ValidatePage then asks for confirmation, StartAsynchronousAction hands
 * downloadXml to the host, and CallbackMessage ends the step when a matching result reports
 * success.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.CsrHwExchange;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class FilePage : ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentPageBase
	{
		internal static int marginLeft = 30;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// XML text passed to the "HwExchange" action. It is empty after a rejected file or a
		/// failed conversion, and checkXmlData may replace it with a checked or converted form.
		/// </summary>
		private string downloadXml;
		private System.Windows.Forms.OpenFileDialog openFile;
		private System.Windows.Forms.Label labelFile;
        private ListView lv;
        private ColumnHeader columnPar;
        private ColumnHeader columnImport;
        private ColumnHeader columnCurrent;
        private ImageList imageList1;
        private Label labelInfo;
        private PictureBox pictureBoxState;
        private Button buttonOpen;
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// The designer container owns imageList1, so disposing it releases the image list before
		/// the base class cleans up the rest.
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
		public FilePage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FilePage));
            this.label1 = new System.Windows.Forms.Label();
            this.openFile = new System.Windows.Forms.OpenFileDialog();
            this.labelFile = new System.Windows.Forms.Label();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.lv = new System.Windows.Forms.ListView();
            this.columnPar = new System.Windows.Forms.ColumnHeader();
            this.columnImport = new System.Windows.Forms.ColumnHeader();
            this.columnCurrent = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.labelInfo = new System.Windows.Forms.Label();
            this.pictureBoxState = new System.Windows.Forms.PictureBox();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.label1);
            this.panelPicture.Name = "panelPicture";
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.pictureBoxState);
            this.panelEdit.Controls.Add(this.lv);
            this.panelEdit.Controls.Add(this.buttonOpen);
            this.panelEdit.Controls.Add(this.labelFile);
            this.panelEdit.Controls.Add(this.labelInfo);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 224);
            this.panelEdit.Paint += new System.Windows.Forms.PaintEventHandler(this.panelEdit_Paint);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(32, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(512, 168);
            this.label1.TabIndex = 2;
            this.label1.Text = "Bitte wählen Sie die Datei aus";
            // 
            // labelFile
            // 
            this.labelFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFile.Location = new System.Drawing.Point(16, 16);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(448, 16);
            this.labelFile.TabIndex = 1;
            // 
            // buttonOpen
            // 
            this.buttonOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOpen.Location = new System.Drawing.Point(472, 8);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(104, 24);
            this.buttonOpen.TabIndex = 2;
            this.buttonOpen.Text = "buttonOpen";
            this.buttonOpen.Click += new System.EventHandler(this.button1_Click);
            // 
            // lv
            // 
            this.lv.BackColor = System.Drawing.SystemColors.Control;
            this.lv.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnPar,
            this.columnImport,
            this.columnCurrent});
            this.lv.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lv.Location = new System.Drawing.Point(16, 48);
            this.lv.Name = "lv";
            this.lv.Size = new System.Drawing.Size(421, 120);
            this.lv.SmallImageList = this.imageList1;
            this.lv.StateImageList = this.imageList1;
            this.lv.TabIndex = 3;
            this.lv.View = System.Windows.Forms.View.Details;
            // 
            // columnPar
            // 
            this.columnPar.Text = "Parameter";
            this.columnPar.Width = 140;
            // 
            // columnImport
            // 
            this.columnImport.Text = "Import Datei";
            this.columnImport.Width = 140;
            // 
            // columnCurrent
            // 
            this.columnCurrent.Text = "Aktuelle Daten";
            this.columnCurrent.Width = 140;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.Location = new System.Drawing.Point(40, 176);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(528, 33);
            this.labelInfo.TabIndex = 9;
            // 
            // pictureBoxState
            // 
            this.pictureBoxState.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxState.Image")));
            this.pictureBoxState.Location = new System.Drawing.Point(16, 176);
            this.pictureBoxState.Name = "pictureBoxState";
            this.pictureBoxState.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxState.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxState.TabIndex = 10;
            this.pictureBoxState.TabStop = false;
            this.pictureBoxState.Visible = false;
            // 
            // FilePage
            // 
            this.Name = "FilePage";
            this.Size = new System.Drawing.Size(592, 456);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Asks a yes/no question whose text depends on IsDeviceLabelVisible. No keeps the wizard
		/// on this page; Yes lets it go on unless downloadXml is the empty string.
		/// </summary>
		public override bool ValidatePage()
		{
            string message = arg.Dictionary.Text("stefan_sId_346");
            if (((HwExNavigator) navigator).IsDeviceLabelVisible())
                message = arg.Dictionary.Text("roland_sId_140428_100747");

            if (arg.Context.SpecificFunctionContext.FdtQuestionBox(message, MessageBoxButtons.YesNo) == DialogResult.No)
                return false;

            return (downloadXml != "");
		}
		/// <summary>
		/// wird nach Anzeigen der Steuerung aufgerufen
		/// </summary>
		protected override bool initPage()
		{
            panelHeader.Visible = true;

            lv.Items.Clear();
            // The first column header is blanked, and the other two get localized titles.
            lv.Columns[0].Text = "";
            lv.Columns[1].Text = arg.Dictionary.Text("roland_sId_309");
            lv.Columns[2].Text = arg.Dictionary.Text("4555");
            // The list and info text stay hidden and empty until checkXmlData fills them, so items
            // from an earlier visit are not shown again.
            lv.Visible = false;
            labelInfo.Text = "";

            // File mode: nothing is loaded yet, so the forward step is blocked until checkXmlData
            // succeeds.
            if (((HwExNavigator)navigator).Mode == HwExNavigator.Modes.file)
			{
                if (((HwExNavigator)navigator).IsDeviceLabelVisible())
                {
                    labelHeader.Text = arg.Dictionary.Text("roland_sId_140428_093850");
                    label1.Text = arg.Dictionary.Text("roland_sId_140428_100253");
                }
                else
                {
                    labelHeader.Text = arg.Dictionary.Text("stefan_sId_303");
                    label1.Text = arg.Dictionary.Text("stefan_sId_310");
                }
				labelFile.Text = arg.Dictionary.Text("29953")+": ---";
                buttonOpen.Text = arg.Dictionary.Text("roland_sId_107");
				navigator.BlockStepForward = true;
			}

            // Internet mode: there is no file dialog. The XML comes from the navigator and is
            // checked at once, and checkXmlData decides whether forward stays blocked.
            if (((HwExNavigator)navigator).Mode == HwExNavigator.Modes.internet)
            {
                if (((HwExNavigator)navigator).IsDeviceLabelVisible())
                {
                    labelHeader.Text = arg.Dictionary.Text("roland_sId_140428_093759");
                    label1.Text = arg.Dictionary.Text("roland_sId_140428_100042");
                }
                else
                {
                    labelHeader.Text = arg.Dictionary.Text("stefan_sId_301");
                    label1.Text = arg.Dictionary.Text("stefan_sId_304");
                }
                labelFile.Text = "";
                buttonOpen.Visible = false;
                navigator.BlockStepForward = true;
                downloadXml = ((HwExNavigator) navigator).FileXmlData;
                checkXmlData();
            }
			return true;
		}

		/// <summary>
		/// Returns true only when the host action reports "1"; the end of the exchange is then
		/// reported through CallbackMessage.
		/// </summary>
		public override bool StartAsynchronousAction()
		{
            string retValue = "";
            base.onAction("HwExchange", downloadXml, ref retValue);
            return (retValue == "1");
        }
        /// <summary>
        /// Reacts only to CommServiceResult messages of job type hardwareExchangeP2 or
        /// hardwareExchangeP3. On success it re-enables the back step and calls
        /// onAsyncActionFinished; on failure it shows an error box without finishing. The answer is
        /// "1" in every case.
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is CommServiceResult)
            {
                CommServiceResult res = messageData as CommServiceResult;
                if ((res.JobType == CommJob.JobTypes.hardwareExchangeP2.ToString()) ||
                    (res.JobType == CommJob.JobTypes.hardwareExchangeP3.ToString()))
                {
                    if (res.Success == 1)
                    {
                        navigator.BlockStepBack = false;
                        onAsyncActionFinished(true);
                    }
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("stefan_sId_248"));
                }
            }
            return "1";
        }

		/// <summary>
		/// Runs when the dialog confirms a name. Because button1_Click turns CheckFileExists off,
		/// this handler does the existence check itself, and it also accepts the same base name
		/// with any extension of the selected filter.
		/// </summary>
		private void openFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			#region Check ob File da ist, ggf. mit anderer Endung aus dem Filter
            if (sender is OpenFileDialog)
            {
                OpenFileDialog of = sender as OpenFileDialog;
                string fileName = of.FileName;
                // Setting Cancel on FileOk keeps the dialog open, so an empty name cannot be
                // confirmed.
                if (fileName == "")
                    e.Cancel = true;
                else
                {
                    if (!System.IO.File.Exists(fileName))
                    {
                        string fileNameWOext = System.IO.Path.GetFileNameWithoutExtension(fileName);
                        string path = System.IO.Path.GetDirectoryName(fileName);
                        string filter = of.Filter;
                        string[] filterStr = filter.Split('|');
                        // Filter has the form "label|patterns|label|patterns" and FilterIndex is
                        // 1-based, so the patterns of entry n sit at index 2n-1. With "DTM
                        // XML|*.xml" and index 1, this gives "*.xml".
                        string extentions = filterStr[of.FilterIndex * 2 - 1];
                        foreach (string ex in extentions.Split(';'))
                        {
                            // GetExtension of "*.xml" gives ".xml", so a typed "dir\dev" becomes
                            // the candidate "dir\dev.xml".
                            string extention = System.IO.Path.GetExtension(ex);
                            string fileNew = System.IO.Path.Combine(path, fileNameWOext + extention);
                            if (System.IO.File.Exists(fileNew))
                            {
                                // The first existing candidate replaces FileName, and the dialog
                                // closes normally.
                                of.FileName = fileNew;
                                return;
                            }
                        }
                        // No candidate exists: a warning is shown and the dialog stays open.
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("111", fileName) + "\n" + arg.Dictionary.Text("2402"));
                        e.Cancel = true;
                    }
                }
            }
		    #endregion
		}
		
		/// <summary>
		/// Accepts a picked file only if it parses and its root is ServiceDTM or ServiceDTM3. The
		/// file is then stored in downloadXml and the navigator's FileXmlData, and checkXmlData
		/// runs.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			// No dialog is opened when the context does not allow private dialogs.
			if (!arg.Context.PrivateDialogEnabled )
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
				return;
			}

			openFile.CheckFileExists = false;
			openFile.DefaultExt = ".xml";
			openFile.FileName = "*.xml";
			openFile.Filter = "DTM XML|*.xml";
			// Removing the handler before adding it keeps a single FileOk handler, even though
			// this code runs on every click.
			openFile.FileOk -= new System.ComponentModel.CancelEventHandler(this.openFile_FileOk);
			openFile.FileOk += new System.ComponentModel.CancelEventHandler(this.openFile_FileOk);

			DialogResult res = openFile.ShowDialog();
			if (res == DialogResult.Cancel)
				return;

			string fileName = "";
			try
			{
				fileName = openFile.FileName;
			}
				//falls der OpenFiledialog [cancel] gedrückt wird, kommt hier eine Exception
			catch
			{}
			if (fileName==null)
				return;

			if (fileName=="")
				return;

			// Cleared before loading so that a file rejected below leaves downloadXml empty, which
			// ValidatePage treats as not ready.
			downloadXml = "";

		    XmlDocument xmlDoc = new XmlDocument();
		    // With a null XmlResolver, external DTDs and entities referenced by the file are not
		    // fetched.
		    xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(fileName);
            }
            catch (Exception ex)
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("roland_sId_130626_080736") + " " + ex.Message);
                return;
            }

		    // A missing or unexpected root gets the same message as a parse error, but without
		    // exception text.
		    if (xmlDoc.DocumentElement == null)
		        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("roland_sId_130626_080736"));
		    else if (xmlDoc.DocumentElement.Name != "ServiceDTM" &&
		             xmlDoc.DocumentElement.Name != "ServiceDTM3")
		        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("roland_sId_130626_080736"));
		    else
		    {
		        downloadXml = xmlDoc.OuterXml;
                ((HwExNavigator)navigator).FileXmlData = downloadXml;
                checkXmlData();
		        labelFile.Text = arg.Dictionary.Text("29953") + ": " + fileName;
		    }
		}

        /// <summary>
        /// Checks downloadXml against the connected device and turns the result into the list rows,
        /// the state picture, labelInfo and BlockStepForward. A ServiceDTM root goes through
        /// CheckP2. A ServiceDTM3 root goes through CheckP3, or is refused when the device is not
        /// IsP3Device. For an IsP3Device target, a passing ServiceDTM file is converted with
        /// ConvertServiceXml before the device node is selected.
        /// </summary>
        private void checkXmlData()
        {
            bool bOK = true;

            bool info = false;
            // Indexes imageList1: 0 by default, 1 when some row has state 0, and 2 when the check
            // failed.
            int pictId = 0;
            string text = arg.Dictionary.Text("stefan_sId_171");

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.LoadXml(downloadXml);
            }
            catch (Exception ex)
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("stefan_sId_308") + " " + ex.Message);
                pictureBoxState.Image = imageList1.Images[2];
                labelInfo.Text = arg.Dictionary.Text("stefan_sId_171");
                return;
            }
            if (xmlDoc.DocumentElement.Name == "ServiceDTM")
            {
                DtmMethodsBase pf = new DtmMethodsBase();
                // Both branches may rewrite downloadXml by reference before the checks below read
                // it; xmlDoc still holds the text as first parsed.
                pf.CheckServiceDtmDeviceDetails(ref downloadXml);
            }

            if (xmlDoc.DocumentElement.Name == "ServiceDTM3")
            {
                P3Functions pf = new P3Functions();
                pf.CheckServiceDtmDeviceDetails(ref downloadXml);
            }

            // hwef gathers the per-item comparison results that the loop below reads back.
            hwExFileInfo hwef = new hwExFileInfo(arg.Dictionary, ((HwExNavigator)navigator).DeviceName);
            if (xmlDoc.DocumentElement.Name == "ServiceDTM")
            {
                bOK = hwef.CheckP2(downloadXml, ((HwExNavigator) navigator).DeviceSubDevTypeId);
            }
            else
            {
                if (((HwExNavigator)navigator).IsP3Device())
                {
                    bOK = hwef.CheckP3(downloadXml, ((HwExNavigator)navigator).IdentData);
                }
                else
                {
                    // A ServiceDTM3 file on a device that is not IsP3Device gets a warning naming
                    // the device version and "4.x". CheckP3 still runs so hwef has rows to show,
                    // but the result is forced to failure.
                    int devVersion = ((HwExNavigator)navigator).DeviceVersion;

                    string sMsg = arg.Dictionary.Text("stefan_sId_314", new DeviceVersionInfo(devVersion).ToString(), "4.x");
                    if (((HwExNavigator)navigator).IsDeviceLabelVisible())
                        sMsg = arg.Dictionary.Text("roland_sId_140428_101145", new DeviceVersionInfo(devVersion).ToString(), "4.x");

                    arg.Context.SpecificFunctionContext.FdtExclamationBox(sMsg);
                    hwef.CheckP3(downloadXml, ((HwExNavigator)navigator).DeviceSubDevTypeId);
                    bOK = false;
                }
            }
            //P4 file has been loaded into a new P3 device
            if ((bOK) && (xmlDoc.DocumentElement.Name == "ServiceDTM") && ((HwExNavigator)navigator).IsP3Device())
            {
                string xmlP4 = downloadXml;
                string xmlP3 = ((HwExNavigator)navigator).OnlineXmlData;
                // The P4 data is merged into the device's online XML. On failure this blocks the
                // forward step and returns before the list and picture are updated.
                if (!((HwExNavigator)navigator).ConvertServiceXml(xmlP4, ref xmlP3))
                {
                    arg.Context.SpecificFunctionContext.FdtExclamationBox("Wrong data in import file!");
                    downloadXml = "";
                    navigator.BlockStepForward = true;
                    base.onDataChanged();
                    return;
                }
                downloadXml = xmlP3;
                // Reparsed so that the check below looks at the root of the converted document.
                xmlDoc.LoadXml(xmlP3);
            }
            if (xmlDoc.DocumentElement.Name == "ServiceDTM3")
            {
                if (bOK)
                {
                    DeviceIdentData identdata = ((HwExNavigator) navigator).IdentData;
                    // Device-node selection runs only after a passing check, and a false result
                    // fails the page. The fourth argument is true only when measTypeId is "FLEX".
                    P3Functions pf = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
                    if (!pf.SelectServiceDtm3DeviceNode(identdata.measTypeId, identdata.busType, identdata.electronicsVariant,
                                                        identdata.measTypeId == "FLEX", xmlDoc, ((HwExNavigator) navigator).DeviceVersion, arg.Context, arg.Dictionary))
                        bOK = false;
                }
            }

            lv.Visible = true;
            lv.Items.Clear();
            // Reads at most five check items; GetCheckItem can return null for a slot, and that
            // slot is skipped.
            for (int i = 0; i < 5; i++)
            {
                hwExFileInfo.checkItem item = hwef.GetCheckItem(i);
                if (item == null)
                    continue;
                ListViewItem itemLv = new ListViewItem(item.Label);
                itemLv.SubItems.Add(item.FileData);
                lv.Items.Add(itemLv);
                itemLv.SubItems.Add(item.DeviceData);

                // State -1 colours the row red with image 2. State 0 gives image 1 and switches
                // the summary text to the info message. Other states set no image.
                if (item.State == -1)
                {
                    itemLv.ForeColor = Color.Red;
                    itemLv.ImageIndex = 2;
                }
                if (item.State == 0)
                {
                    itemLv.ImageIndex = 1;

                    if(((HwExNavigator)navigator).IsDeviceLabelVisible())
                        text = arg.Dictionary.Text("roland_sId_140428_102053");
                    else
                        text = arg.Dictionary.Text("stefan_sId_511");
                    info = true;
                }
            }
            // A failed check overrides any info text and picture. With no failure and no state-0
            // row, pictId stays 0 and the initial text is kept.
            if (!bOK)
            {
                pictId = 2;
                text = arg.Dictionary.Text("stefan_sId_170");
            }
            else if (info == true)
                pictId = 1;
            labelInfo.Text = text;
            pictureBoxState.Visible = true;
            pictureBoxState.Image = imageList1.Images[pictId];
            // Any failure keeps the forward step blocked, and only a full pass releases it.
            navigator.BlockStepForward = !bOK;
           
            // melden dass sich sachen geändert haben, die noch geprüft werden müssen, bspw. den Status des Weiter-Button
            base.onDataChanged();
        }

		/// <summary>
		/// Drawn only in file mode, where the label and the open button are in use.
		/// </summary>
		private void panelEdit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
            if( ((HwExNavigator)navigator).Mode == HwExNavigator.Modes.file)
            {               
                System.Windows.Forms.Label lbNextLine = this.labelFile;
                System.Windows.Forms.Button btnNextElem = this.buttonOpen;

                // Größe des Textes des Labels bestimmen, die Linie beginnt am Textende
                System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(lbNextLine.Handle);
                // Example: with the label at Left 16 and text 200 px wide, the line starts at 216.
                // It ends at the button's Left, 472 at design size, and runs along the label's
                // Bottom, 32 at design size.
                int start = lbNextLine.Left + (int)g.MeasureString(lbNextLine.Text, lbNextLine.Font).Width;

                // Endpunkt der Linie beim linken Rand des Buttons
                int ende = btnNextElem.Left;                                

                // unterer Rand des Labels ist die y-Position der Linie
                int ypos = lbNextLine.Bottom;

                // Linie vom Textende bis zum linken Rand des Buttons zeichnen
                DrawHorizontalHelpLine(sender, e, start, ende, ypos);
            }
		}
	}
}
