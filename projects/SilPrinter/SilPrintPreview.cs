/*
 * Shows a printable preview of a verification report read from an XML file, using the C1 preview
 * controls. The constructor reads an install path and a language number from the registry to set
 * up the localized dictionary and the bitmap folder. It then builds the preview control, localizes
 * its toolbar, and loads the XML file named by the single argument into silDocument. The report
 * itself is built later: the first Activated or Shown event starts a one-shot timer, and its tick
 * calls ShowDocumentation. That method sets the page header and footer, lays out a title block, a
 * header table and up to two parameter tables, generates the document and hands it to the preview
 * pane. If no install path is found, dictionary and sPicturePath stay null, and ShowDocumentation
 * returns after clearing the document.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using C1.Win.C1Preview;
using C1.C1Preview;

namespace SilPrinter
{
	/// <summary>
	/// Druckvorschau für die SIL-Verifikation.
	/// </summary>
	public class SilPrintPreview : System.Windows.Forms.Form
	{
		// dictionary
		private readonly TextProvider dictionary = null;
		// Suchfolder für die Bitmaps
		private readonly string sPicturePath;
		// Font´s
		private static readonly FontFamily FontBase = new FontFamily("Arial");
		/// <summary>
		/// The fonts are static, so every instance shares them and Dispose does not release them.
		/// FontHeadLine1 to 3 are used for the title, the Name line and the section titles,
		/// FontStandard is the document's base font, and FontSmall marks the end of each table.
		/// </summary>
		private static readonly Font FontHeadLine1 = new Font(FontBase, 16, FontStyle.Bold);
		private static readonly Font FontHeadLine2 = new Font(FontBase, 14, FontStyle.Regular);
		private static readonly Font FontHeadLine3 = new Font(FontBase, 12, FontStyle.Bold);
		private static readonly Font FontStandardBold = new Font(FontBase, 8, FontStyle.Bold);
		private static readonly Font FontStandard = new Font(FontBase, 8, FontStyle.Regular);
		private static readonly Font FontSmall = new Font(FontBase, 5, FontStyle.Regular);
		/// <summary>
		/// Created by InitializeComponent. The preview control shows c1PrintDocument1 once
		/// ShowDocumentation has generated it.
		/// </summary>
		private C1.Win.C1Preview.C1PrintPreviewControl c1PrintPreviewControl1;
		private C1.C1Preview.C1PrintDocument c1PrintDocument1;
		// xml-Documents
		private readonly System.Xml.XmlDocument silDocument;
		/// <summary>
		/// Timer, um das Laden von Daten nach dem Öffnen des Fensters zu zeigen
		/// </summary>
		private System.Windows.Forms.Timer timerShowPageSelect;
		/// <summary>
		/// Activated and Shown both call the same handler, so this flag makes sure only the first
		/// of them starts the report timer.
		/// </summary>
		private bool bFirstActivated = true;

		private readonly System.ComponentModel.Container components = null;

		/// <summary>
		/// Main passes at most one parameter, the XML file path. With none, nothing is loaded, and
		/// the report later ends early for lack of a Verification element.
		/// </summary>
		public SilPrintPreview(params string[] parameters)
		{
			dictionary = null;
			// Sprache lesen
			RegistryKey key = Registry.LocalMachine;
			// The install path comes from the machine-wide key, while the language is read from
			// the same key under the current user.
			key = key.OpenSubKey(@"Software\"+DtmVendor.Id+@"\"+DtmVendor.Id+@"DTM2");
			if (key != null)
			{
				// Convert.ToString turns a missing value (null) into an empty string. A missing
				// Path therefore takes the same branch as an empty one, leaving dictionary and
				// sPicturePath null.
				string path = Convert.ToString(key.GetValue("Path"));
				key.Close();
				if (path != "")
				{
					// Defaults to language 0 when the user key is missing or its value does not
					// parse as an integer.
					int language = 0;
					key = Registry.CurrentUser;
					key = key.OpenSubKey(@"Software\"+DtmVendor.Id+@"\"+DtmVendor.Id+@"DTM2");
					if (key != null)
					{
						string sLanguage = Convert.ToString(key.GetValue("language"));
						key.Close();
						try
						{
							// An empty or non-numeric value throws here. The catch only traces it,
							// so language keeps 0.
							language = int.Parse(sLanguage);
						}
						catch (Exception ex)
						{
							Trace.WriteLine("SilPrintPreview Exception: " + ex.Message);
						}
					}
					// Texts are read from the language subfolder of the install path.
					// ShowDocumentation may switch the language again from the XML file's Language
					// attribute.
					dictionary = new TextProvider(Path.Combine(path, "language"));
					dictionary.ChangeLanguage(language);

                    // Folder from which CreateHeader loads the label and logo images.
                    sPicturePath = Path.Combine(path, "Bitmaps");
				}
			}
			// Parameter in Trace Ausgeben
			string parameterString = "";
			// Each parameter is quoted and appended; for example, a single path a.xml gives the
			// trace text Parameter: "a.xml".
			foreach (string parameter in parameters)
			{
				parameterString = parameterString+" \""+parameter+"\"";
			}
			Trace.WriteLine("Parameter:"+parameterString, "SilPrintPreview");
			Trace.WriteLine("InitializeComponent", "SilPrintPreview");
			try
			{
				// A failure here is caught, shown to the user as a missing standard printer
				// message, and then traced together with its inner exceptions.
				InitializeComponent();
			}
			catch (Exception eError)
			{
				if (dictionary != null)
				{
					string sSorry = dictionary.Text("devA_sId_27");
					string sPrinterError = dictionary.Text("devA_sId_26");
					// If either localized text begins with '?', the fixed English message is shown
					// instead of the localized pair.
					if (sSorry.StartsWith("?")||sPrinterError.StartsWith("?"))
					{
						MessageBox.Show("Standard printer not available.\nCheck connection to standard printer or install another standard printer", "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						MessageBox.Show(sSorry, sPrinterError, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					MessageBox.Show("Standard printer not available.\nCheck connection to standard printer or install another standard printer", "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				Trace.WriteLine("InitializeComponent Error", "SilPrintPreview");
				// Builds one trace entry from the message, target site, source and stack trace,
				// leaving out any part that is null.
				string erroMessage = "";
				erroMessage = erroMessage + eError.Message;
				if (eError.TargetSite != null)
					erroMessage = erroMessage+"\nTargetSite:"+eError.TargetSite;
				if (eError.Source != null)
					erroMessage = erroMessage+"\nSource:"+eError.Source;
				if (eError.StackTrace != null)
					erroMessage = erroMessage+"\nStackTrace:"+eError.StackTrace;
				Trace.WriteLine(erroMessage, "SilPrintPreview");
				
				// Each inner exception is traced one indent level deeper than the one before,
				// without its stack trace.
				while (eError.InnerException != null)
				{
					Trace.Indent();
					eError = eError.InnerException;
					erroMessage = "";
					erroMessage = erroMessage + eError.Message;
					if (eError.TargetSite != null)
						erroMessage = erroMessage+"\nTargetSite:"+eError.TargetSite;
					if (eError.Source != null)
						erroMessage = erroMessage+"\nSource:"+eError.Source;
					Trace.WriteLine(erroMessage, "SilPrintPreview");
				}
				// Resets the indentation built up by the loop, however many inner exceptions there
				// were, so later trace output starts at the left margin.
				Trace.IndentLevel = 0;
			}
			// localisations
			if (dictionary != null)
			{
				// button-tooltips
				c1PrintPreviewControl1.ToolBars.File.Open.ToolTipText = dictionary.Text("devA_sId_40"); 			// load xml-document
				c1PrintPreviewControl1.ToolBars.File.Save.ToolTipText = dictionary.Text("3318");
				c1PrintPreviewControl1.ToolBars.File.Print.ToolTipText = dictionary.Text("29010");			// print
				c1PrintPreviewControl1.ToolBars.File.PageSetup.ToolTipText = dictionary.Text("devA_sId_42");
				c1PrintPreviewControl1.ToolBars.Text.Hand.ToolTipText = dictionary.Text("devA_sId_21"); 		// move in background
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomOut.ToolTipText = dictionary.Text("devA_sId_43"); 	// zoom out
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomIn.ToolTipText = dictionary.Text("devA_sId_44"); 	// zoom in
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomOutTool.ToolTipText = dictionary.Text("devA_sId_43");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomInTool.ToolTipText = dictionary.Text("devA_sId_44");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomOutTool.Text = dictionary.Text("182");	// zoom out
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomInTool.Text = dictionary.Text("181"); 	// zoom in
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomTool.ToolTipText = dictionary.Text("181");
				c1PrintPreviewControl1.ToolBars.Text.SelectText.ToolTipText = dictionary.Text("devA_sId_31");	// selection mode
				c1PrintPreviewControl1.ToolBars.Text.Find.ToolTipText = dictionary.Text("29505");			// search
				c1PrintPreviewControl1.ToolBars.Navigation.GoFirst.ToolTipText = dictionary.Text("devA_sId_32");	// page first
				c1PrintPreviewControl1.ToolBars.Navigation.GoPrev.ToolTipText = dictionary.Text("6094");		// page backward
				c1PrintPreviewControl1.ToolBars.Navigation.GoNext.ToolTipText = dictionary.Text("6093");		// page forward
				c1PrintPreviewControl1.ToolBars.Navigation.GoLast.ToolTipText = dictionary.Text("devA_sId_33");
				c1PrintPreviewControl1.ToolBars.Navigation.HistoryPrev.ToolTipText = dictionary.Text("devA_sId_34");
				c1PrintPreviewControl1.ToolBars.Navigation.HistoryNext.ToolTipText = dictionary.Text("devA_sId_35");
				c1PrintPreviewControl1.ToolBars.Navigation.HistoryNext.ToolTipText = dictionary.Text("devA_sId_35");
				c1PrintPreviewControl1.ToolBars.Navigation.LblPage.Text = dictionary.Text("29023");
				c1PrintPreviewControl1.ToolBars.Navigation.LblOfPages.Text = " / 0";
				c1PrintPreviewControl1.ToolBars.Page.Single.ToolTipText = dictionary.Text("devA_sId_131213_144101");
				c1PrintPreviewControl1.ToolBars.Page.Continuous.ToolTipText = dictionary.Text("devA_sId_131213_144226");
				c1PrintPreviewControl1.ToolBars.Page.Facing.ToolTipText = dictionary.Text("devA_sId_131213_144247");
				c1PrintPreviewControl1.ToolBars.Page.FacingContinuous.ToolTipText = dictionary.Text("devA_sId_131213_144332"); // two continous pages
				// Walks the zoom drop-down, identifying each entry by the ZoomModeEnum in its Tag
				// rather than by its text. Custom and PageWidth entries are hidden, ActualSize and
				// TextWidth get localized labels, and all other entries stay unchanged.
				foreach (object item in c1PrintPreviewControl1.ToolBars.Zoom.DropZoomFactor.DropDownItems)
				{
					ToolStripMenuItem menuItem = item as ToolStripMenuItem;
					
					// Items that are not menu items, such as separators, or that carry no
					// ZoomModeEnum tag are left as they are.
					if (menuItem != null && menuItem.Tag is ZoomModeEnum)
					{
						ZoomModeEnum zoomMode = (ZoomModeEnum)menuItem.Tag;
						if (zoomMode == ZoomModeEnum.Custom)
						{
							// No custom selection box
							menuItem.Visible = false;
						}
						if (zoomMode == ZoomModeEnum.ActualSize)
						{
							menuItem.Text = dictionary.Text("31178");
						}
						if (zoomMode == ZoomModeEnum.PageWidth)
						{
							// no page with
							menuItem.Visible = false;
						}
						if (zoomMode == ZoomModeEnum.TextWidth)
						{
							menuItem.Text = dictionary.Text("devA_sId_37");
						}
					}
				}
			}
			Trace.WriteLine("C1PrintPreview1 Events", "SilPrintPreview");
			// xml-Document initialized
			silDocument = new XmlDocument();
			// Only a single parameter is loaded; a call with no parameters leaves silDocument
			// empty.
			if (parameters.Length == 1)
			{
				// Try loading the document given by the first parameter.
				LoadXmlDocument(parameters[0]);
				// The trace entry is written after the load attempt, whether or not the load
				// succeeded.
				Trace.WriteLine("Load Document "+parameters[0], "SilPrintPreview");
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released, and only when called from Dispose rather than
			// from the finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the preview control and the print document, sets the names and sizes of the
		/// toolbar items, empties their default tooltips, and wires the Activated, Shown and
		/// Closing handlers. The constructor then overwrites the tooltips with localized texts.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SilPrintPreview));
			this.c1PrintPreviewControl1 = new C1.Win.C1Preview.C1PrintPreviewControl();
			this.c1PrintDocument1 = new C1.C1Preview.C1PrintDocument();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1.PreviewPane)).BeginInit();
			this.c1PrintPreviewControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintDocument1)).BeginInit();
			this.SuspendLayout();
			// 
			// c1PrintPreviewControl1
			// 
			this.c1PrintPreviewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1PrintPreviewControl1.Location = new System.Drawing.Point(0, 0);
			this.c1PrintPreviewControl1.Name = "c1PrintPreviewControl1";
			this.c1PrintPreviewControl1.NavigationPanelVisible = false;
			this.c1PrintPreviewControl1.PreviewOutlineView.Dock = DockStyle.Fill;
			this.c1PrintPreviewControl1.PreviewOutlineView.Location = new System.Drawing.Point(0, 0);
			this.c1PrintPreviewControl1.PreviewOutlineView.Name = "OutlineView";
			this.c1PrintPreviewControl1.PreviewOutlineView.Size = new System.Drawing.Size(165, 427);
			this.c1PrintPreviewControl1.PreviewOutlineView.TabIndex = 0;
			this.c1PrintPreviewControl1.PreviewPane.IntegrateExternalTools = true;
			this.c1PrintPreviewControl1.PreviewPane.TabIndex = 0;
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Dock = DockStyle.Right;
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Location = new System.Drawing.Point(530, 0);
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.MinimumSize = new System.Drawing.Size(200, 240);
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Name = "PreviewTextSearchPanel";
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Size = new System.Drawing.Size(200, 453);
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.TabIndex = 0;
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Visible = false;
			this.c1PrintPreviewControl1.PreviewThumbnailView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1PrintPreviewControl1.PreviewThumbnailView.Location = new System.Drawing.Point(0, 0);
			this.c1PrintPreviewControl1.PreviewThumbnailView.Name = "ThumbnailView";
			this.c1PrintPreviewControl1.PreviewThumbnailView.Size = new System.Drawing.Size(165, 427);
			this.c1PrintPreviewControl1.PreviewThumbnailView.TabIndex = 0;
			this.c1PrintPreviewControl1.PreviewThumbnailView.UseImageAsThumbnail = false;
			this.c1PrintPreviewControl1.Size = new System.Drawing.Size(656, 694);
			this.c1PrintPreviewControl1.TabIndex = 0;
			this.c1PrintPreviewControl1.Text = "c1PrintPreviewControl1";
			this.c1PrintPreviewControl1.ToolBars.File.Open.Name = "btnFileOpen";
			this.c1PrintPreviewControl1.ToolBars.File.Open.Size = new System.Drawing.Size(16, 22);
			this.c1PrintPreviewControl1.ToolBars.File.PageSetup.Name = "btnPageSetup";
			this.c1PrintPreviewControl1.ToolBars.File.PageSetup.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.File.Print.Name = "btnPrint";
			this.c1PrintPreviewControl1.ToolBars.File.Print.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.File.Reflow.Name = "btnReflow";
			this.c1PrintPreviewControl1.ToolBars.File.Reflow.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.File.Save.Name = "btnFileSave";
			this.c1PrintPreviewControl1.ToolBars.File.Save.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.File.ToolTipFileOpen = "";
			this.c1PrintPreviewControl1.ToolBars.File.ToolTipFileSave = "";
			this.c1PrintPreviewControl1.ToolBars.File.ToolTipPageSetup = "";
			this.c1PrintPreviewControl1.ToolBars.File.ToolTipPrint = "";
			this.c1PrintPreviewControl1.ToolBars.File.ToolTipReflow = "";
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoFirst.Name = "btnGoFirst";
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoFirst.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoLast.Name = "btnGoLast";
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoLast.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoNext.Name = "btnGoNext";
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoNext.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoPrev.Name = "btnGoPrev";
			this.c1PrintPreviewControl1.ToolBars.Navigation.GoPrev.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.HistoryNext.Name = "btnHistoryNext";
			this.c1PrintPreviewControl1.ToolBars.Navigation.HistoryNext.Size = new System.Drawing.Size(16, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.HistoryPrev.Name = "btnHistoryPrev";
			this.c1PrintPreviewControl1.ToolBars.Navigation.HistoryPrev.Size = new System.Drawing.Size(16, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.LblOfPages.Name = "lblOfPages";
			this.c1PrintPreviewControl1.ToolBars.Navigation.LblOfPages.Size = new System.Drawing.Size(0, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.LblPage.Name = "lblPage";
			this.c1PrintPreviewControl1.ToolBars.Navigation.LblPage.Size = new System.Drawing.Size(0, 22);
			this.c1PrintPreviewControl1.ToolBars.Navigation.ToolTipGoToFirstPage = "";
			this.c1PrintPreviewControl1.ToolBars.Navigation.ToolTipGoToLastPage = "";
			this.c1PrintPreviewControl1.ToolBars.Navigation.ToolTipGoToNextPage = "";
			this.c1PrintPreviewControl1.ToolBars.Navigation.ToolTipGoToPrevPage = "";
			this.c1PrintPreviewControl1.ToolBars.Navigation.ToolTipHistoryNext = "";
			this.c1PrintPreviewControl1.ToolBars.Navigation.ToolTipHistoryPrev = "";
			this.c1PrintPreviewControl1.ToolBars.Navigation.ToolTipPageNo = null;
			this.c1PrintPreviewControl1.ToolBars.Page.Single.Name = "btnPageSingle";
			this.c1PrintPreviewControl1.ToolBars.Page.Single.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Page.ToolTipViewSinglePage = "";
			this.c1PrintPreviewControl1.ToolBars.Text.Find.Name = "btnFind";
			this.c1PrintPreviewControl1.ToolBars.Text.Find.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Text.Hand.Name = "btnHandTool";
			this.c1PrintPreviewControl1.ToolBars.Text.Hand.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Text.SelectText.Name = "btnSelectTextTool";
			this.c1PrintPreviewControl1.ToolBars.Text.SelectText.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Text.ToolTipFind = "";
			this.c1PrintPreviewControl1.ToolBars.Text.ToolTipToolHand = "";
			this.c1PrintPreviewControl1.ToolBars.Text.ToolTipToolTextSelect = "";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ToolTipToolZoomIn = null;
			this.c1PrintPreviewControl1.ToolBars.Zoom.ToolTipToolZoomOut = null;
			this.c1PrintPreviewControl1.ToolBars.Zoom.ToolTipZoomFactor = null;
			this.c1PrintPreviewControl1.ToolBars.Zoom.ToolTipZoomIn = "";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ToolTipZoomOut = "";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ToolTipZoomTool = "";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomIn.Name = "btnZoomIn";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomIn.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomInTool.Name = "itemZoomInTool";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomInTool.Size = new System.Drawing.Size(67, 22);
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomOut.Name = "btnZoomOut";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomOut.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomOutTool.Name = "itemZoomOutTool";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomOutTool.Size = new System.Drawing.Size(67, 22);
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomTool.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
																													this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomInTool,
																													this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomOutTool});
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomTool.Name = "btnZoomTool";
			this.c1PrintPreviewControl1.ToolBars.Zoom.ZoomTool.Size = new System.Drawing.Size(16, 22);
			// 
			// SilPrintPreview
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(656, 694);
			this.Controls.Add(this.c1PrintPreviewControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SilPrintPreview";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SIL Printer";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.SilPrintPreview_Activated);
			// Without a window manager (Xvfb) Mono raises no Activated; Shown starts the same one-shot timer.
			this.Shown += new System.EventHandler(this.SilPrintPreview_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SilPrintPreview_Closing);
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1.PreviewPane)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1)).EndInit();
			this.c1PrintPreviewControl1.ResumeLayout(false);
			this.c1PrintPreviewControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintDocument1)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
            // Exceptions that reach this point are only traced, and the process then ends.
            try
            {
                Trace.WriteLine("Start PrintPriview: " + args.Length, "Main");
                SilPrintPreview f;
                // Only the first argument is passed on; any further arguments are ignored.
                if (args.Length>0)
                    f = new SilPrintPreview(args[0]);
                else
                    f = new SilPrintPreview();
                Application.Run(f);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error: " + ex.Message, "Main");
            }
		}

		/// <summary>
		/// Loads the file into silDocument. A missing file or a parse error is reported in a
		/// message box instead of being thrown to the caller.
		/// </summary>
		private void LoadXmlDocument(string xmlDocument)
		{
			if (File.Exists(xmlDocument))
			{
				try 
				{
					XmlTextReader xmlt = new XmlTextReader (xmlDocument);
					// With no resolver, the reader does not fetch external resources such as DTDs
					// or external entities referenced by the file.
					xmlt.XmlResolver = null;
					silDocument.Load(xmlt);
					xmlt.Close();
				}
				catch (Exception eError)
				{
					MessageBox.Show("Error in File "+xmlDocument+"\n("+eError.Message+")", "File open Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				MessageBox.Show("File\n"+xmlDocument+"\ndoes not exist", "File not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Order matters here. The document is cleared and styled first, then the header and footer
		/// are set on the page layout, then the body is assembled in showArea. Only after that is
		/// Generate called and the result handed to the preview pane.
		/// </summary>
		private void ShowDocumentation()
		{
			// cleär printDocuments
			c1PrintDocument1.Clear();
			c1PrintDocument1.Style.Font = FontStandard;
			c1PrintDocument1.DefaultUnit = UnitTypeEnum.Inch;

			// The root element must be named Verification. An empty or differently rooted document
			// returns here, leaving the cleared document.
			XmlElement xmlVerification = silDocument.SelectSingleNode("Verification") as XmlElement;
			if (xmlVerification == null)
				return;
			// Both values come from the registry install path, so without it no report is built.
			if (dictionary == null || sPicturePath == null)
				return;
			// Sprache setzen
			int language;
			try
			{
				// The file's Language attribute overrides the registry language. If the attribute
				// is missing or not an integer, the parse throws and the current language is kept.
				language = int.Parse(xmlVerification.GetAttribute("Language"));
				dictionary.ChangeLanguage(language);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("ShowDocumentation Exception: " + ex.Message);
			}
			CreateHeader();
			// GetAttribute returns an empty string when Address is absent, so the footer then
			// shows an empty company name and no address.
			string address = xmlVerification.GetAttribute("Address");
			// Footer anlegen
			CreateFooter(address, dictionary.Text("29023"));
			try 
			{
				// Anzeigebereich
				RenderArea showArea = new RenderArea();
				// SplitIfLarge lets the whole report area break across pages when it does not fit
				// on one.
				showArea.SplitVertBehavior = SplitBehaviorEnum.SplitIfLarge;
				// Name des Verifikationsschritts
				RenderArea renderArea = new RenderArea();
				// Title block: the localized heading, a blank line, then the Name attribute, all
				// on a light grey background with 5 mm padding.
				renderArea.Style.BackColor = Color.FromArgb(242, 242, 242);
				renderArea.Style.Padding.All = new Unit(5, UnitTypeEnum.Mm);
				RenderText renderText = new RenderText(dictionary.Text("6162"), FontHeadLine1); // on-site verification
				renderArea.Children.Add(renderText);
				// Bezeichnung anzeigen
				renderArea.Children.Add(new RenderText(" "));
				renderText = new RenderText(xmlVerification.GetAttribute("Name"), FontHeadLine2);
				renderArea.Children.Add(renderText);
				showArea.Children.Add(renderArea);
				showArea.Children.Add(new RenderText(" "));
				// Kopf
				RenderTable renderTable = new RenderTable();
				renderTable.CellStyle.Padding.Top = new Unit(1.5d, UnitTypeEnum.Mm);
				renderTable.CellStyle.Padding.Bottom = new Unit(1.5d, UnitTypeEnum.Mm);
				// Three fixed label/value rows for Tag, Snr and the date. The date comes from the
				// clock at build time, not from the file.
				renderTable.Cols.Count = 2;
				renderTable.Rows.Count = 3;
				renderTable.Cols[0].Width = "30%";
				renderTable.Cols[1].Width = "70%";
				renderTable.Cells[0, 0].Text = dictionary.Text("6052")+":";		// TAG
				renderTable.Cells[0, 1].Text = xmlVerification.GetAttribute("Tag");
				renderTable.Cells[1, 0].Text = dictionary.Text("1099")+":";		// SN
				renderTable.Cells[1, 1].Text = xmlVerification.GetAttribute("Snr"); 
				renderTable.Cells[2, 0].Text = dictionary.Text("devB_sId_593")+":"; 	// Datum/Uhrzeit
				renderTable.Cells[2, 1].Text = DateTime.Now.ToShortDateString();
				showArea.Children.Add(renderTable);
				showArea.Children.Add(new RenderText(" "));
				// SIL Parameter
				showArea.Children.Add(new RenderText(dictionary.Text("devB_sId_592"), FontHeadLine3));
				showArea.Children.Add(new RenderText(" "));
				// Tabelle bauen
				renderTable = new RenderTable();
				// Rows may split across pages, and the header row set up below repeats on each
				// page the table spans.
				renderTable.RowsSplitBehavior = SplitBehaviorEnum.SplitIfNeeded;
				renderTable.CellStyle.Padding.All = new Unit(1, UnitTypeEnum.Mm);
				// Cells draw only bottom and right borders while the table draws top and left, so
				// each grid line is drawn once.
				renderTable.CellStyle.Borders.Bottom = LineDef.Default;
				renderTable.CellStyle.Borders.Right = LineDef.Default;
				renderTable.Style.Borders.Top = LineDef.Default;
				renderTable.Style.Borders.Left = LineDef.Default;
				renderTable.Cols.Count = 3;
				renderTable.Cols[0].Width = "46%";
				renderTable.Cols[1].Width = "27%";
				renderTable.Cols[2].Width = "27%";
				// Kopfzeile
				renderTable.RowGroups[0, 1].Header = TableHeaderEnum.All;
				// RowGroups[0, 1] covers row 0 alone, which holds the localized column titles on a
				// grey background in bold.
				renderTable.RowGroups[0, 1].CellStyle.BackColor = Color.FromArgb(242, 242, 242);
				renderTable.RowGroups[0, 1].Style.Font = FontStandardBold;
				renderTable.Cells[0, 0].Text = dictionary.Text("4208"); // name
				renderTable.Cells[0, 1].Text = dictionary.Text("devB_sId_594"); // press sh/tag/test
				renderTable.Cells[0, 2].Text = dictionary.Text("5327"); // value
				// Parameter
				int iRow = 1;
				// Each element child of SafeParams fills one row from its ParamId, Name and Value
				// attributes, and an element with all three empty is skipped. For example, three
				// children where the second has none of these attributes fill rows 1 and 2.
				XmlElement safeParamsElement = xmlVerification.SelectSingleNode("SafeParams") as XmlElement;
				if (safeParamsElement != null)
				{
					// Only element children are visited, so a comment or text node between
					// entries is skipped.
					foreach (XmlElement safeItem in safeParamsElement.SelectNodes("*"))
					{
						string pId = safeItem.GetAttribute("ParamId");
						string pName = safeItem.GetAttribute("Name");
						string pWert = safeItem.GetAttribute("Value");
						if (!(pId == "" && pName == "" && pWert == ""))
						{
							renderTable.Cells[iRow, 0].Text = pId;
							renderTable.Cells[iRow, 1].Text = pName;
							renderTable.Cells[iRow, 2].Text = pWert;
							// iRow advances only for rows actually written, so after the loop it
							// indexes the first free row, which becomes the end-of-list row; in
							// the three-child example that is row 3.
							iRow++;
						}
					}

				}
				// Ende der Aufzählung
				renderTable.Cells[iRow,0].RenderObject = new RenderText(" ", new Font(FontBase, FontStandard.Height*3, FontStyle.Regular));
				// The spacers in columns 0 and 1 use a font size of three times
				// FontStandard.Height, which gives the end row its extra height.
				renderTable.Cells[iRow,1].RenderObject = new RenderText(" ", new Font(FontBase, FontStandard.Height*3, FontStyle.Regular));
				// The end-of-list text sits bottom-aligned in the third column, below the spacer
				// height.
				renderText = new RenderText(dictionary.Text("devA_sId_369"), FontSmall); // end of list
				renderText.Style.TextAlignVert = AlignVertEnum.Bottom;
				renderTable.Cells[iRow,2].RenderObject = renderText;
				// Drops the line between the first two cells of the end row, so the two spacers
				// read as one blank area.
				renderTable.Cells[iRow,0].CellStyle.Borders.Right = LineDef.Empty;
				renderTable.Cells[iRow,1].CellStyle.Borders.Left = LineDef.Empty;
				showArea.Children.Add(renderTable);
				showArea.Children.Add(new RenderText(" "));
				// Kein Software Stand, wenn es ein Sensor ist ==> VEGAMET 391
				if (xmlVerification.GetAttribute("Name") != "VEGAMET 391")
				{
					// Software Stand
					showArea.Children.Add(new RenderText(dictionary.Text("devB_sId_120319_162250"), FontHeadLine3));
					showArea.Children.Add(new RenderText(" "));
					// Tabelle bauen
					renderTable = new RenderTable();
					renderTable.RowsSplitBehavior = SplitBehaviorEnum.SplitIfNeeded;
					renderTable.CellStyle.Padding.Top = new Unit(1.5d, UnitTypeEnum.Mm);
					renderTable.CellStyle.Borders.Bottom = LineDef.Default;
					renderTable.CellStyle.Borders.Right = LineDef.Default;
					renderTable.Style.Borders.Top = LineDef.Default;
					renderTable.Style.Borders.Left = LineDef.Default;
					renderTable.Cols.Count = 3;
					renderTable.Cols[0].Width = "46%";
					renderTable.Cols[1].Width = "27%";
					renderTable.Cols[2].Width = "27%";
					// Kopfzeile
					renderTable.RowGroups[0, 1].Header = TableHeaderEnum.All;
					renderTable.RowGroups[0, 1].CellStyle.BackColor = Color.FromArgb(242, 242, 242);
					renderTable.RowGroups[0, 1].Style.Font = FontStandardBold;
					renderTable.Cells[0, 0].Text = dictionary.Text("4208"); // name
					renderTable.Cells[0, 1].Text = dictionary.Text("devB_sId_594"); // press sh/tag/test
					renderTable.Cells[0, 2].Text = dictionary.Text("5327"); // value
					// NonSafeParameter
					iRow = 1;
					// The version table is filled like the SIL table, with the same empty-entry skip
					// and only element children visited.
					XmlElement nonSafeParamsElement = xmlVerification.SelectSingleNode("NonSilParams") as XmlElement;
					if (nonSafeParamsElement != null)
					{
						// Follows the same rules as the SIL loop: element children only, all-empty
						// entries skipped, and iRow ends on the end-of-list row.
						foreach (XmlElement rootElement in nonSafeParamsElement.SelectNodes("*"))
						{
							string pId = rootElement.GetAttribute("ParamId");
							string pName = rootElement.GetAttribute("Name");
							string pWert = rootElement.GetAttribute("Value");
							if (!(pId == "" && pName == "" && pWert == ""))
							{
								renderTable.Cells[iRow, 0].Text = pId;
								renderTable.Cells[iRow, 1].Text = pName;
								renderTable.Cells[iRow, 2].Text = pWert;
								iRow++;
							}
						}
					}
					// Ende der Aufzählung
					renderText = new RenderText(dictionary.Text("devA_sId_369"), FontSmall); // end of list
					renderText.Style.TextAlignVert = AlignVertEnum.Bottom;
					// Same end row as in the SIL table, built in a different order but with an
					// identical layout.
					renderTable.Cells[iRow,2].RenderObject = renderText;
					renderTable.Cells[iRow,0].RenderObject = new RenderText(" ", new Font(FontBase, FontStandard.Height*3, FontStyle.Regular));
					renderTable.Cells[iRow,1].RenderObject = new RenderText(" ", new Font(FontBase, FontStandard.Height*3, FontStyle.Regular));
					renderTable.Cells[iRow,0].CellStyle.Borders.Right = LineDef.Empty;
					renderTable.Cells[iRow,1].CellStyle.Borders.Left = LineDef.Empty;
					showArea.Children.Add(renderTable);
					showArea.Children.Add(new RenderText(" "));
				}
				c1PrintDocument1.Body.Children.Add(showArea);
				// Dokument fertigstellen
				c1PrintDocument1.Generate();
				// The preview pane receives the document only after Generate has laid out its
				// pages.
				c1PrintPreviewControl1.PreviewPane.Document = c1PrintDocument1;
				c1PrintPreviewControl1.Update();
				c1PrintPreviewControl1.PreviewPane.Select();
				// Presses the toolbar's Single page button in code, so the preview opens in the
				// same view a user click would give.
				c1PrintPreviewControl1.ToolBars.Page.Single.PerformClick();
			}
			catch (Exception ex)
			{
				// A failure while building the body is only traced. The header and footer set
				// before the try stay on the cleared document.
				Trace.WriteLine("ShowDocumentation Exception: " + ex.Message);
			}
		}
		/// <summary>
		/// Schreibt die Fußzeile in das C1PrintPreview-Dokument
		/// </summary>
		private void CreateFooter(string sAddress, string sPageString)
		{
			// \r rausfiltern
			sAddress = sAddress.Replace("\r\n", "\n");
			string[] sAdresse = sAddress.Split(new char[]{'\n'});
			string firmenName = sAdresse[0];
			string firmenAdresse = "";
			if (sAdresse.Length >= 2)
			{
				firmenAdresse = sAdresse[1];
				for (int i=2;i<sAdresse.Length; i++)
				{
					if (i<sAdresse.Length-1 || sAdresse[i].Trim() != String.Empty) 
						firmenAdresse += "\n" + sAdresse[i];
				}
			}
			// A 2×2 footer table: the company name at top left, the address at bottom left and the
			// page text at bottom right, with cell [0,1] left empty.
			RenderTable renderTable = new RenderTable(2, 2);
			renderTable.Style.Borders.Top = LineDef.Default;
			renderTable.CellStyle.Padding.All = new Unit(1, UnitTypeEnum.Mm);
			// The preview library fills in [PageNo] and [PageCount] for each page, after the
			// localized page label.
			RenderText renderText = new RenderText(sPageString+" [PageNo] / [PageCount]");
			renderText.Style.TextAlignHorz = AlignHorzEnum.Right;
			renderText.Style.TextAlignVert = AlignVertEnum.Bottom;
			RenderText renderFirma = new RenderText(firmenName);
			renderFirma.Style.TextAlignHorz = AlignHorzEnum.Left;
			renderFirma.Style.Font = FontStandardBold;
			RenderText renderAdresse = new RenderText(firmenAdresse);
			renderAdresse.Style.TextAlignHorz = AlignHorzEnum.Left;
			renderTable.Cells[0, 0].RenderObject = renderFirma;
			renderTable.Cells[1, 0].RenderObject = renderAdresse;
			renderTable.Cells[1, 1].RenderObject = renderText;
			c1PrintDocument1.PageLayout.PageFooter = renderTable;
		}
		/// <summary>
		/// Kopfzeile in das RenderDokument schreiben
		/// </summary>
		private void CreateHeader()
		{
			// Two images from the Bitmaps folder, each 10 mm high with its aspect ratio kept. The
			// label goes left-aligned in the first cell and the logo right-aligned in the second,
			// above a bottom rule.
			RenderImage bildKMLabel = new RenderImage();
			bildKMLabel.Image = System.Drawing.Image.FromFile(Path.Combine(sPicturePath, "Misc", "SilLabel.png"));
			bildKMLabel.Height = new Unit(10, UnitTypeEnum.Mm);
			bildKMLabel.Style.ImageAlign.KeepAspectRatio = true;
			bildKMLabel.Style.ImageAlign.StretchHorz = false;
			bildKMLabel.Style.ImageAlign.StretchVert = false;
			bildKMLabel.Style.ImageAlign.TileHorz = false;
			bildKMLabel.Style.ImageAlign.TileVert = false;
			bildKMLabel.Style.ImageAlign.AlignHorz = ImageAlignHorzEnum.Left;
			bildKMLabel.Style.ImageAlign.AlignVert = ImageAlignVertEnum.Center;
			RenderImage bildLogo = new RenderImage();
			bildLogo.Image = System.Drawing.Image.FromFile(Path.Combine(sPicturePath, @"Logo.png"));
			bildLogo.Height = new Unit(10, UnitTypeEnum.Mm);
			bildLogo.Style.ImageAlign.KeepAspectRatio = true;
			bildLogo.Style.ImageAlign.StretchHorz = false;
			bildLogo.Style.ImageAlign.StretchVert = false;
			bildLogo.Style.ImageAlign.TileHorz = false;
			bildLogo.Style.ImageAlign.TileVert = false;
			bildLogo.Style.ImageAlign.AlignHorz = ImageAlignHorzEnum.Right;
			bildLogo.Style.ImageAlign.AlignVert = ImageAlignVertEnum.Center;

			RenderTable rendertable = new RenderTable(1, 2);
			rendertable.Style.Borders.Bottom = LineDef.Default;
			rendertable.Cells[0, 0].RenderObject = bildKMLabel;
			rendertable.Cells[0, 1].RenderObject = bildLogo;
			c1PrintDocument1.PageLayout.PageHeader = rendertable;
		}

		private void SilPrintPreview_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		/// <summary>
		/// Only the first call, from either Activated or Shown, starts the timer, so reactivating
		/// the window later does not rebuild the report.
		/// </summary>
		private void SilPrintPreview_Activated(object sender, System.EventArgs e)
		{
			if (bFirstActivated)
			{
				bFirstActivated = false;
				// Timer starten, welcher die Dokumentation anzeigt
				timerShowPageSelect = new System.Windows.Forms.Timer();
				timerShowPageSelect.Tick +=new EventHandler(timerShowPageSelect_Tick);
				// A Windows Forms timer ticks on the UI thread with its default 100 ms interval,
				// so the report is built after the window has had a chance to appear.
				timerShowPageSelect.Start();
			}
		}

		/// <summary>
		/// Stops the timer on its first tick, so ShowDocumentation runs only once.
		/// </summary>
		private void timerShowPageSelect_Tick(object sender, System.EventArgs e)
		{
			// Timer stoppen
			timerShowPageSelect.Stop();
			// Daten anzeigen
			ShowDocumentation();
		}
	}
}
