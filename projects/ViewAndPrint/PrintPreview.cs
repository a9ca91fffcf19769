/*
 * A Windows Forms print-preview program that reads a serialized navigation document (device data,
 * a tree of pages, embedded pictures) from the XML file named by the first argument and lays it
 * out in a C1 print document shown in the preview control. The constructor builds the controls,
 * the heading fonts and the stored page-selection settings, loads the XML, and reads an optional
 * "/save <path>" pair; with a usable path it generates the document, exports it as PDF, opens the
 * file and closes the form. Otherwise the first Activated or Shown event starts a one-shot timer,
 * and its tick calls ShowDocumentation, which runs GenerateDocumentation: a page-selection dialog,
 * then header, footer, cover page or start block, and one numbered section per selected page tree.
 * Checkbox choices and the note live in AppData and are written back to an XML file under the
 * common application data folder when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using C1.C1Preview;
using C1.C1Preview.Export;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using C1.Win.C1Preview;
using Font = System.Drawing.Font;

namespace ViewAndPrint
{
	/// <summary>
	/// State shared by the methods below: nav holds the loaded document, dictionary the localized
	/// texts, fontsUsed the body and heading fonts, toc the table of contents for the current
	/// generation, and c1PrintDocument1 the document being built.
	/// </summary>
	public class PrintPreview : Form
	{
		#region PrintPreview
		/// <summary>
		/// parameters[0] is the XML document path, and the remaining entries are scanned only for
		/// the "/save &lt;path&gt;" pair.
		/// </summary>
		public PrintPreview(params string[] parameters)
		{
			// A failure here is reported as an unavailable default printer, and the constructor
			// carries on with loading and settings anyway.
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				if (dictionary != null)
				{
					string errMsg = dictionary.Text("axel_sId_27");
					string errHeadLine = dictionary.Text("axel_sId_26");
					// A looked-up text starting with '?' is treated as missing, and the built-in
					// English message is shown instead.
					if (errMsg.StartsWith("?") || errHeadLine.StartsWith("?"))
						MessageBox.Show("Standard printer not available.\nCheck connection to standard printer or install another standard printer", "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					else
						MessageBox.Show(errMsg, errHeadLine, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
					MessageBox.Show("Standard printer not available.\nCheck connection to standard printer or install another standard printer", "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				// Writes message, target site, source and stack trace for the outer exception,
				// then each inner exception one indent level deeper, without its stack trace.
				Trace.WriteLine("InitializeComponent Error", "PrintPreview");
				string msg = "";
				msg += ex.Message;
				if (ex.TargetSite != null)
					msg += "\nTargetSite:" + ex.TargetSite;
				if (ex.Source != null)
					msg += "\nSource:" + ex.Source;
				if (ex.StackTrace != null)
					msg += "\nStackTrace:" + ex.StackTrace;
				Trace.WriteLine(msg, "PrintPreview");
				while (ex.InnerException != null)
				{
					Trace.Indent();
					ex = ex.InnerException;
					msg = "";
					msg += ex.Message;
					if (ex.TargetSite != null)
						msg += "\nTargetSite:" + ex.TargetSite;
					if (ex.Source != null)
						msg += "\nSource:" + ex.Source;
					Trace.WriteLine(msg, "PrintPreview");
				}
				// Resets the indentation so later trace output starts at the left margin again.
				Trace.IndentLevel = 0;
			}

			// Fonts must exist before any rendering code reads fontsUsed.
			CreateHeadlineStyle();

			// Example: for an executable named Tool.exe the settings file is
			// <CommonApplicationData>\Tool\ToolData.xml.
			var appDataPath = Path.GetFileNameWithoutExtension(Application.ExecutablePath) ?? "";
			sAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			sAppDataPath = Path.Combine(sAppDataPath, appDataPath);
			sAppDataPath = Path.Combine(sAppDataPath, appDataPath + "Data.xml");
			// A missing or unreadable settings file leaves a fresh AppData, so the dialog falls
			// back to its built-in defaults.
			if (File.Exists(sAppDataPath))
			{
				TextReader textReader = new StreamReader(sAppDataPath);
				try
				{
					var serializer = new XmlSerializer(typeof(AppData));
					appData = (AppData)serializer.Deserialize(textReader);
				}
				catch (Exception ex)
				{
					appData = new AppData();
					Trace.WriteLine("Load Settings Error: " + ex.Message, "PrintPreview");
				}
				// The reader is closed whether deserialization worked or not; trim runs on either
				// result.
				textReader.Close();
				appData.trim();
			}
			else
			{
				appData = new AppData();
				Trace.WriteLine("No Settings File found", "PrintPreview");
			}

			if (parameters.Length >= 1)
			{
				// Sets nav and bDocumentLoaded; on failure nav stays null and the timer tick later
				// skips rendering.
				LoadXmlDocument(parameters[0]);

				// One-step lookahead: savePath keeps the flag set by the previous argument, and
				// the flag is cleared at once, so only the argument directly after "/save" is read
				// as the path. Example: "doc.xml /save out.pdf" gives i=1 setting the flag and i=2
				// storing the full path of out.pdf. Any other argument is ignored.
				bool nextParameterIsFilePath = false;
				for (int i = 1; i < parameters.Length; i++)
				{
					bool savePath = nextParameterIsFilePath;
					nextParameterIsFilePath = false;
					var item = parameters[i];
					// Switch matching is case-insensitive, so "/SAVE" works too.
					switch (item.ToLowerInvariant())
					{
						case "/save":
							nextParameterIsFilePath = true;
							saveDocumentToPdf = true;
							break;
						default:
							if (savePath)
							{
								try
								{
									// A relative path is resolved against the current directory;
									// an invalid path leaves an empty string, which is handled the
									// same as giving no path.
									saveDocumentToPdfPath = Path.GetFullPath(item);
								}
								catch
								{
									Trace.WriteLine("Export document path is invalid", "PrintPreview");
									saveDocumentToPdfPath = "";
								}
							}

							break;
					}
				}

				// Batch mode: with saveDocumentToPdf set, GenerateDocumentation skips the
				// selection dialog and renders every page. Export, start and close run inside the
				// constructor, so the form never enters its interactive path. "/save" without a
				// usable path falls through to the interactive path instead.
				if (saveDocumentToPdf && !string.IsNullOrEmpty(saveDocumentToPdfPath))
				{
					try
					{
						GenerateDocumentation();
						// Exports all pages as PDF; the final true argument is passed to the C1
						// export call as given.
						c1PrintDocument1.Export(saveDocumentToPdfPath, ExportProviders.PdfExportProvider, OutputRange.All, true);
						// Starting the exported file as the process lets the system open it with
						// the program associated with PDF files.
						Process proc = new Process();
						proc.StartInfo.FileName = saveDocumentToPdfPath;
						proc.Start();
					}
					catch
					{ }
					// Close runs even if generation or export threw, because the catch above is
					// empty.
					Close();
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows-Code

		/// <summary>
		/// Required-Methode zur Designerunterstützung - Ändern Sie den Inhalt nicht mit dem Code-Editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPreview));
			this.c1PrintDocument1 = new C1.C1Preview.C1PrintDocument();
			this.c1PrintPreviewControl1 = new C1.Win.C1Preview.C1PrintPreviewControl();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintDocument1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1.PreviewPane)).BeginInit();
			this.c1PrintPreviewControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// c1PrintPreviewControl1
			// 
			this.c1PrintPreviewControl1.AvailablePreviewActions = ((C1.Win.C1Preview.C1PreviewActionFlags)((((((((((((C1.Win.C1Preview.C1PreviewActionFlags.RulersVisible | C1.Win.C1Preview.C1PreviewActionFlags.NavigationPanelVisible) 
			| C1.Win.C1Preview.C1PreviewActionFlags.TextSearchPanelVisible) 
			| C1.Win.C1Preview.C1PreviewActionFlags.ThumbnailsVisible) 
			| C1.Win.C1Preview.C1PreviewActionFlags.OutlineVisible) 
			| C1.Win.C1Preview.C1PreviewActionFlags.ParametersPanelVisible) 
			| C1.Win.C1Preview.C1PreviewActionFlags.PageLayout) 
			| C1.Win.C1Preview.C1PreviewActionFlags.PageSetup) 
			| C1.Win.C1Preview.C1PreviewActionFlags.Open) 
			| C1.Win.C1Preview.C1PreviewActionFlags.Options) 
			| C1.Win.C1Preview.C1PreviewActionFlags.Export) 
			| C1.Win.C1Preview.C1PreviewActionFlags.ExternalTools)));
			this.c1PrintPreviewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1PrintPreviewControl1.Location = new System.Drawing.Point(0, 0);
			this.c1PrintPreviewControl1.Name = "c1PrintPreviewControl1";
			this.c1PrintPreviewControl1.NavigationPanelVisible = false;
			// 
			// c1PrintPreviewControl1.PreviewOutlineView
			// 
			this.c1PrintPreviewControl1.PreviewOutlineView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1PrintPreviewControl1.PreviewOutlineView.Location = new System.Drawing.Point(0, 0);
			this.c1PrintPreviewControl1.PreviewOutlineView.Name = "OutlineView";
			this.c1PrintPreviewControl1.PreviewOutlineView.Size = new System.Drawing.Size(165, 427);
			this.c1PrintPreviewControl1.PreviewOutlineView.TabIndex = 0;
			// 
			// c1PrintPreviewControl1.PreviewPane
			// 
			this.c1PrintPreviewControl1.PreviewPane.ExportOptions.Content = new C1.Win.C1Preview.ExporterOptions[] {
        new C1.Win.C1Preview.ExporterOptions("C1dExportProvider", "C1.C1Preview.Export.C1dOptionsForm", false, true, false),
        new C1.Win.C1Preview.ExporterOptions("PdfExportProvider", "C1.C1Preview.Export.PdfOptionsForm", true, false, false),
        new C1.Win.C1Preview.ExporterOptions("RtfExportProvider", "C1.C1Preview.Export.RtfOptionsForm", true, false, false),
        new C1.Win.C1Preview.ExporterOptions("DocxExportProvider", "C1.C1Preview.Export.DocxOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("XlsExportProvider", "C1.C1Preview.Export.XlsOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("XlsxExportProvider", "C1.C1Preview.Export.XlsxOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("EmfExportProvider", "C1.C1Preview.Export.EmfOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("TiffExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("PngExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("JpegExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("GifExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("BmpExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("HtmlExportProvider", "C1.C1Preview.Export.HtmlOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("C1dxExportProvider", "C1.C1Preview.Export.C1dOptionsForm", false, true, false),
        new C1.Win.C1Preview.ExporterOptions("C1dbExportProvider", "C1.C1Preview.Export.C1dOptionsForm", false, true, false),
        new C1.Win.C1Preview.ExporterOptions("C1mdxExportProvider", "C1.C1Preview.Export.C1mdxOptionsForm", false, true, false),
        new C1.Win.C1Preview.ExporterOptions("ReportHTMLExportProvider", "C1.C1Preview.Export.ReportHtmlOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("ReportRTFExportProvider", "C1.C1Preview.Export.ReportRtfOptionsForm", true, false, false),
        new C1.Win.C1Preview.ExporterOptions("ReportTextExportProvider", "C1.C1Preview.Export.ReportTextOptionsForm", true, false, false),
        new C1.Win.C1Preview.ExporterOptions("ReportMetafileExportProvider", "C1.C1Preview.Export.DefaultExportOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("ReportExcelExportProvider", "C1.C1Preview.Export.DefaultExportOptionsForm", true, false, false),
        new C1.Win.C1Preview.ExporterOptions("ReportOpenXmlExportProvider", "C1.C1Preview.Export.DefaultExportOptionsForm", true, false, false)};
			this.c1PrintPreviewControl1.PreviewPane.IntegrateExternalTools = true;
			this.c1PrintPreviewControl1.PreviewPane.TabIndex = 0;
			// 
			// c1PrintPreviewControl1.PreviewTextSearchPanel
			// 
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Location = new System.Drawing.Point(530, 0);
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.MinimumSize = new System.Drawing.Size(200, 240);
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Name = "PreviewTextSearchPanel";
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Size = new System.Drawing.Size(200, 453);
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.TabIndex = 0;
			this.c1PrintPreviewControl1.PreviewTextSearchPanel.Visible = false;
			// 
			// c1PrintPreviewControl1.PreviewThumbnailView
			// 
			this.c1PrintPreviewControl1.PreviewThumbnailView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c1PrintPreviewControl1.PreviewThumbnailView.Location = new System.Drawing.Point(0, 0);
			this.c1PrintPreviewControl1.PreviewThumbnailView.Name = "ThumbnailView";
			this.c1PrintPreviewControl1.PreviewThumbnailView.Size = new System.Drawing.Size(165, 427);
			this.c1PrintPreviewControl1.PreviewThumbnailView.TabIndex = 0;
			this.c1PrintPreviewControl1.PreviewThumbnailView.UseImageAsThumbnail = false;
			this.c1PrintPreviewControl1.Size = new System.Drawing.Size(935, 694);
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
			this.c1PrintPreviewControl1.ToolBars.Page.Continuous.Name = "btnPageContinuous";
			this.c1PrintPreviewControl1.ToolBars.Page.Continuous.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Page.Facing.Name = "btnPageFacing";
			this.c1PrintPreviewControl1.ToolBars.Page.Facing.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Page.FacingContinuous.Name = "btnPageFacingContinuous";
			this.c1PrintPreviewControl1.ToolBars.Page.FacingContinuous.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Page.Single.Name = "btnPageSingle";
			this.c1PrintPreviewControl1.ToolBars.Page.Single.Size = new System.Drawing.Size(23, 22);
			this.c1PrintPreviewControl1.ToolBars.Page.ToolTipViewContinuous = "";
			this.c1PrintPreviewControl1.ToolBars.Page.ToolTipViewFacing = "";
			this.c1PrintPreviewControl1.ToolBars.Page.ToolTipViewFacingContinuous = "";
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
			// PrintPreview
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(935, 694);
			this.Controls.Add(this.c1PrintPreviewControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PrintPreview";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Print Preview";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.PrintPreview_Activated);
			// Without a window manager (Xvfb) Mono raises no Activated; Shown starts the same one-shot timer.
			this.Shown += new System.EventHandler(this.PrintPreview_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PrintPreview_Closing);
			((System.ComponentModel.ISupportInitialize)(this.c1PrintDocument1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1.PreviewPane)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.c1PrintPreviewControl1)).EndInit();
			this.c1PrintPreviewControl1.ResumeLayout(false);
			this.c1PrintPreviewControl1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// With no arguments an error box is shown; one or more arguments start the preview
			// form. Exceptions escaping the form are only traced.
			try
			{
				if (args.Length == 0)
					MessageBox.Show("Parameter Error", "PrintPreview", MessageBoxButtons.OK, MessageBoxIcon.Error);
				else if (args.Length >= 1)
					Application.Run(new PrintPreview(args));
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Error: " + ex.Message, "Main");
			}
		}

		/// <summary>
		/// Needs nav already loaded. The dictionary is created once, from the DictionaryPath
		/// device-data item, and switched to the LanguageId locale only when that differs from the
		/// current language. A LanguageId that is not an integer parses as 0, and ChangeLanguage(0)
		/// is called.
		/// </summary>
		public void SetLocalizedText()
		{
			// localize ToolTips
			if (dictionary == null && nav.DeviceData.GetItemByName("DictionaryPath") != null)
			{
				var filePath = nav.DeviceData.GetItemByName("DictionaryPath").Value;
				dictionary = new TextProvider(filePath);
			}
			if (dictionary != null)
			{
				if (nav.DeviceData.GetItemByName("LanguageId") != null)
				{
					string sLocaleId = nav.DeviceData.GetItemByName("LanguageId").Value;
					int.TryParse(sLocaleId, out int iLocaleId);
					// Skips ChangeLanguage when the requested locale is already active.
					if (dictionary.CurrentLanguage == null || dictionary.CurrentLanguage.LocaleId != iLocaleId)
					{
						dictionary.ChangeLanguage(iLocaleId);
					}
				}

				c1PrintPreviewControl1.ToolBars.File.Open.ToolTipText = dictionary.Text("axel_sId_40");
				c1PrintPreviewControl1.ToolBars.File.Save.ToolTipText = dictionary.Text("3318");
				c1PrintPreviewControl1.ToolBars.File.Print.ToolTipText = dictionary.Text("29010");
				c1PrintPreviewControl1.ToolBars.File.PageSetup.ToolTipText = dictionary.Text("axel_sId_42");
				c1PrintPreviewControl1.ToolBars.Text.Hand.ToolTipText = dictionary.Text("axel_sId_21");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomOut.ToolTipText = dictionary.Text("axel_sId_43");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomIn.ToolTipText = dictionary.Text("axel_sId_44");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomOutTool.ToolTipText = dictionary.Text("axel_sId_43");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomInTool.ToolTipText = dictionary.Text("axel_sId_44");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomOutTool.Text = dictionary.Text("182");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomInTool.Text = dictionary.Text("181");
				c1PrintPreviewControl1.ToolBars.Zoom.ZoomTool.ToolTipText = dictionary.Text("181");
				c1PrintPreviewControl1.ToolBars.Text.SelectText.ToolTipText = dictionary.Text("axel_sId_31");
				c1PrintPreviewControl1.ToolBars.Text.Find.ToolTipText = dictionary.Text("29505");
				c1PrintPreviewControl1.ToolBars.Navigation.GoFirst.ToolTipText = dictionary.Text("axel_sId_32");
				c1PrintPreviewControl1.ToolBars.Navigation.GoPrev.ToolTipText = dictionary.Text("6094");
				c1PrintPreviewControl1.ToolBars.Navigation.GoNext.ToolTipText = dictionary.Text("6093");
				c1PrintPreviewControl1.ToolBars.Navigation.GoLast.ToolTipText = dictionary.Text("axel_sId_33");
				c1PrintPreviewControl1.ToolBars.Navigation.HistoryPrev.ToolTipText = dictionary.Text("axel_sId_34");
				c1PrintPreviewControl1.ToolBars.Navigation.HistoryNext.ToolTipText = dictionary.Text("axel_sId_35");
				c1PrintPreviewControl1.ToolBars.Navigation.HistoryNext.ToolTipText = dictionary.Text("axel_sId_35");
				c1PrintPreviewControl1.ToolBars.Navigation.LblPage.Text = dictionary.Text("29023");
				// Page-count label starts as " / 0" with no localized text.
				c1PrintPreviewControl1.ToolBars.Navigation.LblOfPages.Text = " / 0";
				c1PrintPreviewControl1.ToolBars.Page.Single.ToolTipText = dictionary.Text("axel_sId_131213_144101");
				c1PrintPreviewControl1.ToolBars.Page.Continuous.ToolTipText = dictionary.Text("axel_sId_131213_144226");
				c1PrintPreviewControl1.ToolBars.Page.Facing.ToolTipText = dictionary.Text("axel_sId_131213_144247");
				c1PrintPreviewControl1.ToolBars.Page.FacingContinuous.ToolTipText = dictionary.Text("axel_sId_131213_144332");

				// Only drop-down entries tagged with a ZoomModeEnum are touched: actual size and
				// page width are hidden, fit page and text width get localized texts, and all
				// other entries keep their defaults.
				foreach (var item in c1PrintPreviewControl1.ToolBars.Zoom.DropZoomFactor.DropDownItems)
				{
					if (item is ToolStripMenuItem && ((ToolStripMenuItem)item).Tag is ZoomModeEnum)
					{
						ZoomModeEnum zoomMode = (ZoomModeEnum)((ToolStripMenuItem)item).Tag;
						if (zoomMode == ZoomModeEnum.ActualSize)
							((ToolStripMenuItem)item).Visible = false;
						if (zoomMode == ZoomModeEnum.FitPage)
							((ToolStripMenuItem)item).Text = dictionary.Text("31178");
						if (zoomMode == ZoomModeEnum.PageWidth)
							((ToolStripMenuItem)item).Visible = false;
						if (zoomMode == ZoomModeEnum.TextWidth)
							((ToolStripMenuItem)item).Text = dictionary.Text("axel_sId_37");
					}
				}
			}
		}

		/// <summary>
		/// Index 0 is the 10 pt body font; index n is the bold font for heading level n (16, 14, 12
		/// pt, then 11 pt), so readNavpage can index by level and heading levels 1 to 11 have a
		/// font.
		/// </summary>
		private void CreateHeadlineStyle()
		{
			fontsUsed = new[] { new Font(fontBase, 10, FontStyle.Regular),
			new Font(fontBase, 16, FontStyle.Bold),
			new Font(fontBase, 14, FontStyle.Bold),
			new Font(fontBase, 12, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold),
			new Font(fontBase, 11, FontStyle.Bold)};
		}

		/// <summary>
		/// A missing file gives an error box and leaves bDocumentLoaded false, so nothing is
		/// rendered later.
		/// </summary>
		private void LoadXmlDocument(string xmlDocument)
		{
			if (File.Exists(xmlDocument) == false) // Dokument existiert nicht!
			{
				MessageBox.Show("File " + xmlDocument + "\ndoes not exist", "File not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
				bDocumentLoaded = false;
				return;
			}

			try
			{
				TextReader textReader = new StreamReader(xmlDocument);
				var serializer = new XmlSerializer(typeof(Navigation));
				nav = (Navigation)serializer.Deserialize(textReader);
				textReader.Close();
				// Runs right after nav is set, because SetLocalizedText reads the dictionary path
				// and language from nav.DeviceData.
				SetLocalizedText();   // load texts from dictionary
				bDocumentLoaded = true;

				// After a successful read, a file in the temp folder whose name starts with
				// "PrintingDocument" and ends in ".xml" is deleted, with case ignored through
				// lower-casing. Example: <temp>\printingdocument7.xml is removed; the same name
				// elsewhere is kept.
				var tempFile = (Path.Combine(Path.GetTempPath(), "PrintingDocument")).ToLower(CultureInfo.InvariantCulture);
				if (xmlDocument.Trim().ToLower(CultureInfo.InvariantCulture).StartsWith(tempFile.Trim()) && xmlDocument.Trim().ToLower(CultureInfo.InvariantCulture).EndsWith(".xml"))
					File.Delete(xmlDocument);
			}
			catch (Exception e)
			{
				// Any read, deserialize or delete error lands here and marks the document as not
				// loaded.
				MessageBox.Show("Error in File " + xmlDocument + "\n(" + e.Message + ")", "File open error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				bDocumentLoaded = false;
			}
		}

		/// <summary>
		/// Runs once, from the timer tick. After building the document it binds it to the preview
		/// pane, focuses the pane and switches to single-page view.
		/// </summary>
		private void ShowDocumentation()
		{
			GenerateDocumentation();
			if (c1PrintDocument1 != null)
			{
				c1PrintPreviewControl1.PreviewPane.Document = c1PrintDocument1;
			}
			c1PrintPreviewControl1.Update();
			c1PrintPreviewControl1.PreviewPane.Select();
			c1PrintPreviewControl1.ToolBars.Page.Single.PerformClick();

			// "/save" was given without a usable path, so the toolbar Save button is clicked to
			// let the user choose where to export.
			if (saveDocumentToPdf && saveDocumentToPdfPath == "")
				c1PrintPreviewControl1.ToolBars.File.Save.PerformClick();
		}

		/// <summary>
		/// Builds the whole document from nav in a fixed order: table color, DeviceData page, page
		/// selection, header/footer tags, start content, one section per selected page, footnote,
		/// then Generate.
		/// </summary>
		private void GenerateDocumentation()
		{
			//load User settings
			if (nav.DeviceData.GetItemByName("TableBackColorArgb") != null)
			{
				var sColor = nav.DeviceData.GetItemByName("TableBackColorArgb").Value;
				// The value is read as a signed 32-bit ARGB integer; text that does not parse
				// gives 0, which is transparent black. Without the item, cTableBackColor keeps its
				// earlier value, at first Color.Empty.
				int.TryParse(sColor, out int iColor);
				cTableBackColor = Color.Empty;
				try
				{
					cTableBackColor = Color.FromArgb(iColor);
				}
				catch (Exception ex)
				{
					Trace.WriteLine("ShowDocumentation Exception: " + ex.Message);
				}
			}
			//user settings loaded
			if (nav.Items.GetItemByName("DeviceData") == null) // if device data element is missing, generate it
			{
				var npDeviceData = new NavPage
				{
					Name = "DeviceData",
					Text = GetValue("DeviceData")
				};
				foreach (ElementResult element in nav.DeviceData)
				{
					npDeviceData.Items.Add(element);
				}

				nav.Items.Insert(0, npDeviceData);
			}


			bool bPage = true;
			string noteText = "";

			string sCoverText = GetValue("Cover");

			// Both lists start with every page, in nav.Items order. SelectPages removes the
			// unchecked ones; in save mode nothing is removed and bPage stays true.
			List<string> selectedPageNames = new List<string>();
			List<string> selectedPageTitles = new List<string>();
			foreach (NavPage npDocumentation in nav.Items)
			{
				selectedPageNames.Add(npDocumentation.Name);
				selectedPageTitles.Add(npDocumentation.Text);
			}

			if (!saveDocumentToPdf)
				bPage = SelectPages(sCoverText, selectedPageNames, selectedPageTitles, out noteText);

			c1PrintDocument1.Style.Font = fontsUsed[0];
			// A new table of contents per run drops entries from an earlier generation;
			// readNavpage fills it and CreateStartPage places it.
			toc = new RenderToc();

			c1PrintDocument1.Clear();
			try
			{
				c1PrintDocument1.DefaultUnit = UnitTypeEnum.Cm;
				// CreateHeaderFooter must run first because it adds the Device and Page tags that
				// the two setters look up by name.
				CreateHeaderFooter();
				SetHeaderDeviceName(GetValue("DeviceTag") + " / " + GetValue("Serialnumber"));
				SetFooterLocalizedPageName(GetValue("Page"));
				// With cover text, the cover checkbox state is stored. Checked gives a cover page
				// listing the selected titles as "- title" lines; unchecked gives the short start
				// block. Without cover text, a Headline value selects the headline variant of the
				// start block.
				if (sCoverText != "")
				{
					appData.addItem("cbCover", bPage);
					if (bPage)
					{
						var listPageNames = new StringBuilder();
						foreach (string pageTitle in selectedPageTitles)
						{
							listPageNames.Append("- ");
							listPageNames.AppendLine(pageTitle);
						}
						CreateStartPage(noteText, listPageNames.ToString());
					}
					else		// create start Block
						CreateStartBlock(noteText);
				}
				else					// sCoverText == ""
				{
					if (GetValue("Headline") != "")
						CreateStartBlock(noteText, GetValue("Headline"));
					else					// start block text
						CreateStartBlock(noteText);
				}
				// Incremented only when a section is rendered, so section numbers have no gaps
				// from deselected pages.
				int iContentNo = 1;
				//	add phsyical pages
				foreach (NavPage npPage in nav.Items)
				{
					bPage = selectedPageNames.Contains(npPage.Name);
					// The DeviceData page ignores the selection and is rendered only if at least
					// one of its elements is visible.
					if (npPage.Name is "DeviceData")
					{
						bPage = false;
						foreach (ElementResult er in npPage.Items)
						{
							if (er.Visible)
							{
								bPage = true;
								break;
							}
						}
					}

					// Every page's outcome is recorded so the next run's dialog can restore it
					// when UseAppDataSelection is set.
					appData.addItem(npPage.Name, bPage);
					if (bPage)
					{
						// A top-level section moves to a new page when it does not fit, unless the
						// page allows splitting.
						var renderArea1 = new RenderArea { SplitVertBehavior = SplitBehaviorEnum.SplitNewPageIfNeeded };
						if (npPage.SplitPageAllowed)
							renderArea1.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;

						renderArea1.Children.Add(readNavpage(npPage, 1, iContentNo++));
						c1PrintDocument1.Body.Children.Add(renderArea1);
					}
				}
				c1PrintDocument1.Body.Children.Add(new RenderText("\n" + GetValue("Footnote"), fontsUsed[0]));

				// Lays out pages and resolves tags and the table of contents; any exception above
				// is only traced, leaving what was built so far.
				c1PrintDocument1.Generate();
			}
			catch (Exception e)
			{
				Trace.WriteLine("ShowDocumentation Exception: " + e.Message);
			}
		}

		/// <summary>
		/// Fills and shows the selection dialog, removes unchecked pages from both lists, and
		/// returns the cover checkbox state.
		/// </summary>
		private bool SelectPages(string sCoverText, List<string> selectedPageNames, List<string> selectedPageTitles, out string noteText)
		{
			bool bCover;
			var pageSelect = new PageSelect();
			pageSelect.SetHeadline(GetValue("Print"));
			pageSelect.SetSelectHeadline(GetValue("SensorDocumentation"));
			pageSelect.SetNoteHeadline(GetValue("PrintOutNote"));
			pageSelect.SetCoverCheckboxText(GetValue("Cover"));
			pageSelect.SetNoteText(appData.Note);
			foreach (NavPage npDocumentation in nav.Items)// add checkboxes
			{
				// Cover default: off without cover text, else the stored value when stored
				// selection is in use, else on.
				if (sCoverText == "")
					bCover = false;
				else if (appData.UseAppDataSelection && appData.containsItem("cbCover"))
					bCover = appData.valueOfItemItem("cbCover");
				else
					bCover = true;
				pageSelect.SetCoverCheckboxChecked(bCover || saveDocumentToPdf);

				// Page default: stored value when available, otherwise off for "Laborparameter",
				// "Spezialparameter" and "EventOverviewP3_*" pages and on for all others.
				// DeviceData always gets a checked box.
				if (npDocumentation.Name != "DeviceData")
				{
					if (appData.UseAppDataSelection && appData.containsItem(npDocumentation.Name))
						bCover = appData.valueOfItemItem(npDocumentation.Name);
					else if (npDocumentation.Name == "Laborparameter" || npDocumentation.Name == "Spezialparameter" || npDocumentation.Name.StartsWith("EventOverviewP3_"))
					{
						bCover = false;
					}
					else
					{
						bCover = true;
					}
					pageSelect.AddCheckbox(npDocumentation.Name, npDocumentation.Text, bCover || saveDocumentToPdf);
				}
				else
					pageSelect.AddCheckbox(npDocumentation.Name, npDocumentation.Text, true, false);
			}

			// Modal; the checkbox and note states are read afterwards however the dialog was
			// closed.
			pageSelect.ShowDialog(this);

			appData.Note = pageSelect.GetNoteText();
			bCover = pageSelect.CheckboxChecked("cbCover");

			noteText = pageSelect.GetNoteText();

			//remove not selected navpages
			foreach (NavPage npDocumentation in nav.Items)
			{
				// The title list is kept parallel to the name list by removing the same index, so
				// cover-page titles stay matched to names.
				if (pageSelect.CheckboxChecked(npDocumentation.Name) == false)
				{
					int index = selectedPageNames.IndexOf(npDocumentation.Name);
					selectedPageNames.RemoveAt(index);
					if (selectedPageTitles.Count > index)
						selectedPageTitles.RemoveAt(index);
				}
			}

			return bCover;
		}

		/// <summary>
		/// Top-level entry: no tab position (-1) and no parent number.
		/// </summary>
		private RenderArea readNavpage(NavPage npRoot, int iHeadLevel, int iCurrentNo)
		{
			return readNavpage(npRoot, iHeadLevel, -1, "", iCurrentNo);
		}

		/// <summary>
		/// Recursively renders a page and its children. Numbers append to the parent: child 2 of
		/// page 3 is "3.2", its first child "3.2.1". From level 4 the heading shows only the title
		/// and is left out of the table of contents, but still gets its number as an anchor.
		/// </summary>
		private RenderArea readNavpage(NavPage npRoot, int iHeadLevel, int iTabPos, string sParentNo, int iCurrentNo)
		{
			RenderArea renderArea1 = new RenderArea { SplitVertBehavior = SplitBehaviorEnum.SplitIfLarge };
			if (npRoot.SplitPageAllowed)
				renderArea1.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;

			Color cBackColor = c1PrintDocument1.Style.BackColor; //standard

			// Falls back to Name when Text is missing, writing it into the page object itself.
			if (npRoot.Text == null)
				npRoot.Text = npRoot.Name;

			// Level-1 headings get a gray background and an extra half-height blank line above.
			if (iHeadLevel == 1)
			{
				cBackColor = Color.LightGray;
				renderArea1.Children.Add(new RenderText("\n", new Font(fontBase, fontsUsed[0].Size / 2)));
			}

			renderArea1.Children.Add(new RenderText("\n"));

			var sNumber = sParentNo + iCurrentNo;

			var text = sNumber + " " + npRoot.Text;
			if (iHeadLevel > 3)
				text = npRoot.Text;

			var head = new RenderText(text, fontsUsed[iHeadLevel])
			{
				Anchors = { new C1Anchor(sNumber) },
				Style = { BackColor = cBackColor }
			};

			if (iHeadLevel <= 3)
				toc.AddItem(text, head, iHeadLevel);

			renderArea1.Children.Add(head);
			renderArea1.Children.Add(new RenderText("\n"));

			// -1 means "inherit": the tab position set here also passes to all children unless a
			// child sets its own.
			if (npRoot.TabPosPercent != -1)
				iTabPos = npRoot.TabPosPercent;
			foreach (var erElement in npRoot.Items)
			{
				renderArea1.Children.Add(readElementResult(erElement as ElementResult, iTabPos));
			}

			int iNo = 1;
			foreach (NavPage npChild in npRoot.ChildNavPages) // child pages
			{
				renderArea1.Children.Add(readNavpage(npChild, iHeadLevel + 1, iTabPos, sNumber + ".", iNo++));
			}

			return renderArea1;
		}

		/// <summary>
		/// Renders one element: nothing when invisible, a table for array data, an image for a
		/// picture, otherwise one four-column row of margin, label, sync marker and value.
		/// </summary>
		private RenderArea readElementResult(ElementResult er, int iTabPos)
		{
			RenderArea renderArea1 = new RenderArea { SplitVertBehavior = SplitBehaviorEnum.SplitIfLarge };

			if (er.Visible == false)
				return renderArea1;

			if (er.ArrayElements != null && er.ArrayElements.Count > 0)
			{
				renderArea1.Children.Add(ShowTable(er));
			}
			else if (!string.IsNullOrEmpty(er.Picture))
			{
				renderArea1.Children.Add(ShowImage(er.Picture, er.Text, er.Description));
			}
			else
			{
				RenderTable renderTable = new RenderTable(c1PrintDocument1)
				{
					CellStyle =
					{
						Padding =
						{
							Top = new Unit(0),
							Bottom = new Unit(0)
						},
						Font = fontsUsed[0]
					},
					Cols =
					{
						Count = 4
					},
					Rows =
					{
						Count = 1
					}
				};
				// Widths always sum to 100%. Example: iTabPos 40 gives 2%, 37%, 4%, 57%, so the
				// value column starts at 43%.
				if (iTabPos == -1)
				{
					renderTable.Cols[0].Width = "2%";
					renderTable.Cols[1].Width = "47%";
					renderTable.Cols[2].Width = "4%";
					renderTable.Cols[3].Width = "47%";
				}
				else
				{
					renderTable.Cols[0].Width = "2%";
					renderTable.Cols[1].Width = (iTabPos - 3) + "%";
					renderTable.Cols[2].Width = "4%";
					renderTable.Cols[3].Width = (97 - iTabPos) + "%";
				}
				// Label and value both need text; "*" marks a value that is not synchronized.
				// Otherwise a message spans a widened column 1, and if there is none a blank row
				// keeps the spacing.
				if (er.Text != "" && er.Value != "")
				{
					renderTable.Cells[0, 1].Text = er.Text;
					renderTable.Cells[0, 2].Text = er.Synchronized ? "" : "*";
					renderTable.Cells[0, 3].Text = er.Value;
				}
				else if (er.Message != "")
				{
					renderTable.Cols[0].Width = "2%";
					renderTable.Cols[1].Width = "96%";
					renderTable.Cols[2].Width = "1%";
					renderTable.Cols[3].Width = "1%";
					renderTable.Cells[0, 1].Text = er.Message;
				}
				else
					renderTable.Cells[0, 2].Text = " ";
				renderArea1.Children.Add(renderTable);
			}

			return renderArea1;
		}

		/// <summary>
		/// Returns the Value of the named DeviceData item, or an empty string when nav or the item
		/// is missing.
		/// </summary>
		private string GetValue(string name)
		{
			string str = "";
			if (nav != null)
			{
				ElementResult er = nav.DeviceData.GetItemByName(name);
				if (er != null)
					str = er.Value;
			}
			return str;
		}

		/// <summary>
		/// Same lookup as GetValue, returning the item's Description instead.
		/// </summary>
		private string GetDescription(string name)
		{
			string str = "";
			if (nav != null)
			{
				ElementResult er = nav.DeviceData.GetItemByName(name);
				if (er != null)
					str = er.Description;
			}
			return str;
		}

		// seting/redifining "header"
		private void SetHeaderDeviceName(string sDevType)
		{
			// Sets the text substituted for "[Device]" in the page header.
			c1PrintDocument1.Tags["Device"].Value = sDevType;
		}

		// seting/redifining "Page"
		private void SetFooterLocalizedPageName(string sPageName)
		{
			// Sets the text substituted for "[Page]" in the footer.
			c1PrintDocument1.Tags["Page"].Value = sPageName;
		}

		/// <summary>
		/// Cover page: vendor, title, device image, device name, tag and serial number, then an
		/// info table whose row 2 stays empty as a spacer. After a page break comes the
		/// table-of-contents heading, falling back to a dictionary text when the document has none,
		/// and the toc object that readNavpage fills afterwards.
		/// </summary>
		private void CreateStartPage(string note, string selectedSections)
		{
			var boldBigFont = new Font(fontBase, 36, FontStyle.Bold);
			var bigFont = new Font(fontBase, 22);
			var renderArea1 = new RenderArea();
			renderArea1.Children.Add(new RenderText(GetValue("Vendor"), boldBigFont, AlignHorzEnum.Center));
			renderArea1.Children.Add(new RenderText("\n\n"));
			renderArea1.Children.Add(new RenderText(GetValue("SensorDocumentation"), boldBigFont, AlignHorzEnum.Center));
			renderArea1.Children.Add(new RenderText("\n\n"));
			renderArea1.Children.Add(ShowImage("DeviceBmp", GetDescription("DeviceBmp")));
			renderArea1.Children.Add(new RenderText("\n ", bigFont));
			renderArea1.Children.Add(new RenderText(GetValue("For") + " " + GetValue("DeviceName"), bigFont, AlignHorzEnum.Center));
			renderArea1.Children.Add(new RenderText("\n"));
			renderArea1.Children.Add(new RenderText(GetValue("DeviceTag") + " / " + GetValue("Serialnumber"), bigFont, AlignHorzEnum.Center));
			renderArea1.Children.Add(new RenderText("\n ", bigFont));

			RenderTable renderTable1 = new RenderTable(c1PrintDocument1)
			{
				SplitVertBehavior = SplitBehaviorEnum.SplitIfLarge
			};
			renderTable1.Cols[0].Width = "25%";
			renderTable1.Cols[1].Width = "75%";
			renderTable1.Cells[0, 0].Text = GetValue("Date");
			renderTable1.Cells[0, 1].Text = DateTime.Now.ToString(CultureInfo.CurrentUICulture);
			renderTable1.Cells[1, 0].Text = GetValue("Generated");
			renderTable1.Cells[1, 1].Text = GetValue("DTM_Collection");
			renderTable1.Cells[3, 0].Text = GetValue("Notes");
			renderTable1.Cells[3, 1].Text = note;
			renderTable1.Cells[4, 0].Text = GetValue("Contents");
			renderTable1.Cells[4, 1].Text = GetValue("SensorDocumentation") + "\n" + selectedSections;

			c1PrintDocument1.Body.Children.Add(renderArea1);
			c1PrintDocument1.Body.Children.Add(renderTable1);
			c1PrintDocument1.Body.Children.Add(new RenderEmpty(BreakEnum.Page));

			var sTOC = GetValue("TableOfContent");
			if (string.IsNullOrEmpty(sTOC) && dictionary != null)
			{
				sTOC = dictionary.Text("2241");
			}
			c1PrintDocument1.Body.Children.Add(new RenderText(sTOC, fontsUsed[1]));
			c1PrintDocument1.Body.Children.Add((RenderObject)toc);
			c1PrintDocument1.Body.Children.Add(new RenderEmpty(BreakEnum.Page));
		}

		/// <summary>
		/// Start block used when no cover page is printed: title plus a date, generator and notes
		/// table, with row 0 left empty as a spacer.
		/// </summary>
		private void CreateStartBlock(string note)
		{
			var bigFont = new Font(fontBase, 26);

			c1PrintDocument1.Body.Children.Add(new RenderText("\n"));
			c1PrintDocument1.Body.Children.Add(new RenderText(GetValue("SensorDocumentation"), bigFont, AlignHorzEnum.Center));
			c1PrintDocument1.Body.Children.Add(new RenderText("\n\n"));
			RenderTable block1 = new RenderTable(c1PrintDocument1);
			block1.Cols[0].Width = "2%";
			block1.Cols[1].Width = "47%";
			block1.Cols[2].Width = "4%";
			block1.Cols[3].Width = "47%";
			block1.Cells[1, 1].Text = GetValue("Date");
			block1.Cells[1, 3].Text = DateTime.Now.ToString(CultureInfo.CurrentUICulture);
			block1.Cells[2, 1].Text = GetValue("Generated");
			block1.Cells[2, 3].Text = GetValue("DTM_Collection");
			block1.Cells[3, 1].Text = GetValue("Notes");
			block1.Cells[3, 3].Text = note;
			c1PrintDocument1.Body.Children.Add(block1);
		}

		/// <summary>
		/// Variant with an explicit headline; it has no generator row and leaves out the notes row
		/// when note is empty.
		/// </summary>
		private void CreateStartBlock(string note, string headline)
		{
			var bigFont = new Font(fontBase, 26);

			c1PrintDocument1.Body.Children.Add(new RenderText("\n"));
			c1PrintDocument1.Body.Children.Add(new RenderText(headline, bigFont, AlignHorzEnum.Center));
			c1PrintDocument1.Body.Children.Add(new RenderText("\n\n"));

			RenderTable block1 = new RenderTable(c1PrintDocument1);
			block1.Cols[0].Width = "2%";
			block1.Cols[1].Width = "47%";
			block1.Cols[2].Width = "4%";
			block1.Cols[3].Width = "47%";
			block1.Cells[1, 1].Text = GetValue("Date");
			block1.Cells[1, 3].Text = DateTime.Now.ToString(CultureInfo.CurrentUICulture);
			if (note != "")
			{
				block1.Cells[2, 1].Text = GetValue("Notes");
				block1.Cells[2, 3].Text = note;
			}
			c1PrintDocument1.Body.Children.Add(block1);
		}

		/// <summary>
		/// Tags begin with German defaults that SetHeaderDeviceName and SetFooterLocalizedPageName
		/// replace. The header is the device text on the left and the vendor logo on the right, and
		/// the footer is today's date on the left and "[Page]: [PageNo] / [PageCount]" on the
		/// right. Neither is printed on the first page.
		/// </summary>
		private void CreateHeaderFooter()
		{
			c1PrintDocument1.Tags.Add(new Tag("Device", "Gerät / SNR"));
			c1PrintDocument1.Tags.Add(new Tag("Page", "Seite"));

			Picture pic = nav.Pictures.GetItemByName("VendorImage");
			// A 1x1 bitmap stands in when no VendorImage exists, so the header layout still has an
			// image cell.
			Image image = new Bitmap(1, 1);
			if (pic != null)
				image = pic.GetPicture();

			//Logo
			var renderImage1 = new RenderImage
			{
				Image = image
			};
			renderImage1.Height = new Unit(10, UnitTypeEnum.Mm);
			renderImage1.Style.ImageAlign.KeepAspectRatio = true;
			renderImage1.Style.ImageAlign.StretchHorz = false;
			renderImage1.Style.ImageAlign.StretchVert = false;
			renderImage1.Style.ImageAlign.TileHorz = false;
			renderImage1.Style.ImageAlign.TileVert = false;
			renderImage1.Style.ImageAlign.AlignHorz = ImageAlignHorzEnum.Right;
			renderImage1.Style.ImageAlign.AlignVert = ImageAlignVertEnum.Center;

			var renderTable2 = new RenderTable(c1PrintDocument1, 1, 2)
			{
				Style =
				{
					Borders =
					{
						Bottom = LineDef.Default
					}
				}
			};
			var renderText2 = new RenderText("[Device]")
			{
				Style =
				{
					TextAlignHorz = AlignHorzEnum.Left,
					TextAlignVert = AlignVertEnum.Center
				}
			};
			renderTable2.Cells[0, 0].RenderObject = renderText2;
			renderTable2.Cells[0, 1].RenderObject = renderImage1;
			var renderArea2 = new RenderArea();
			renderArea2.Children.Add(renderTable2);
			renderArea2.Children.Add(new RenderEmpty(new Unit(3, UnitTypeEnum.Mm)));
			c1PrintDocument1.PageLayout.PageHeader = renderArea2;

			var renderTable3 = new RenderTable(1, 2)
			{
				Style =
				{
					Borders =
					{
						Top = LineDef.Default
					}
				}
			};
			var renderText3 = new RenderText(DateTime.Now.ToShortDateString())
			{
				Style =
				{
					TextAlignHorz = AlignHorzEnum.Left
				}
			};
			var renderText4 = new RenderText("[Page]: [PageNo] / [PageCount]")
			{
				Style =
				{
					TextAlignHorz = AlignHorzEnum.Right
				}
			};
			renderTable3.Cells[0, 0].RenderObject = renderText3;
			renderTable3.Cells[0, 1].RenderObject = renderText4;
			var renderArea3 = new RenderArea();
			renderArea3.Children.Add(new RenderEmpty(new Unit(3, UnitTypeEnum.Mm)));
			renderArea3.Children.Add(renderTable3);
			c1PrintDocument1.PageLayout.PageFooter = renderArea3;
			c1PrintDocument1.PageLayouts.PrintHeaderOnFirstPage = false;
			c1PrintDocument1.PageLayouts.PrintFooterOnFirstPage = false;
		}

		/// <summary>
		/// Image lookup order: an embedded picture named fileName, then a file named by the
		/// fileName device-data value under ..\..\Daten\Bitmap, then under Bitmap, both relative to
		/// the current directory. If none matches, image1 stays null. The area never splits across
		/// pages.
		/// </summary>
		private RenderArea ShowImage(string fileName, string text = "", string description = "")
		{
			var renderArea1 = new RenderArea { SplitVertBehavior = SplitBehaviorEnum.Never };
			Image image1 = null;
			if (text != null && text != "")
				renderArea1.Children.Add(new RenderText(text, new Font(fontsUsed[3], FontStyle.Regular), AlignHorzEnum.Center));

			//load from picture array
			Picture pic = nav.Pictures.GetItemByName(fileName);
			if (pic != null)
				image1 = pic.GetPicture();
			else
			{
				//in debug mode:
				//file from ..\\..\\data
				if (File.Exists("..\\..\\Daten\\Bitmap\\" + GetValue(fileName)))
					image1 = new Bitmap("..\\..\\Daten\\Bitmap\\" + GetValue(fileName));
				//file from installation directory
				else if (File.Exists("Bitmap\\" + GetValue(fileName)))
					image1 = new Bitmap("Bitmap\\" + GetValue(fileName));
			}
			// The X expression centers the image horizontally on the page.
			var renderImage = new RenderImage(image1) { X = "page.width/2-width/2" };
			renderArea1.Children.Add(renderImage);
			if (description != null && description != "")
				renderArea1.Children.Add(new RenderText(description, new Font(fontsUsed[0], FontStyle.Regular), AlignHorzEnum.Center));

			return renderArea1;
		}

		/// <summary>
		/// Each ArrayElement is one column: its Text is the header and its Rows hold the values.
		/// The row count comes from the first column, so every column needs at least that many
		/// rows; zero rows give an empty area.
		/// </summary>
		private RenderArea ShowTable(ElementResult er)
		{
			var renderArea = new RenderArea { SplitVertBehavior = SplitBehaviorEnum.SplitIfLarge };

			int iCols = er.ArrayElements.Count;
			int iCount = er.ArrayElements.Count;
			int iRows = er.ArrayElements[0].Rows.Count;
			if (iRows == 0)
				return new RenderArea();

			if (!string.IsNullOrEmpty(er.Text))
				renderArea.Children.Add(new RenderText(er.Text, new Font(fontsUsed[3], FontStyle.Regular), AlignHorzEnum.Left));
			renderArea.Children.Add(new RenderEmpty(new Unit(2, UnitTypeEnum.Mm)));

			RenderTable renderTable = new RenderTable(c1PrintDocument1);
			// Row 0 becomes a header group that repeats on every page the table spans, using the
			// color from GenerateDocumentation.
			TableVectorGroup vg = renderTable.RowGroups[0, 1];
			vg.Header = TableHeaderEnum.All;
			vg.Style.BackColor = cTableBackColor;
			vg.Style.Font = new Font(fontsUsed[0], FontStyle.Bold);
			renderTable.Cols.Count = iCols;
			renderTable.CellStyle.Font = fontsUsed[0];
			renderTable.Style.Font = fontsUsed[0];

			//neu um eine Tabellenbreite festzustellen
			if (iCols * 20 < 100)
			{
				if (iCols == 2)
					renderTable.Width = new Unit(60, DimensionEnum.Percentage);
				else
					renderTable.Width = new Unit(iCols * 20, DimensionEnum.Percentage);
			}
			//ende

			renderTable.Style.Borders.Left = new LineDef(Color.DarkGray);
			renderTable.CellStyle.Borders.Bottom = new LineDef(Color.DarkGray);
			renderTable.CellStyle.Borders.Right = new LineDef(Color.DarkGray);
			vg.Style.Borders.Top = new LineDef(Color.DarkGray);
			renderTable.SplitVertBehavior = SplitBehaviorEnum.SplitIfLarge;

			//header
			for (int iCol = 0; iCol < iCols; iCol++)
			{
				RenderText rtext = new RenderText(er.ArrayElements[iCol].Text, AlignHorzEnum.Center);
				renderTable.Cells[0, iCol].RenderObject = rtext;
			}
			//body
			for (int iRow = 0; iRow < iRows; iRow++)
			{
				for (int iCol = 0; iCol < iCount; iCol++)
				{
					RenderText rtext = new RenderText(er.ArrayElements[iCol].Rows[iRow].Value, AlignHorzEnum.Center);
					// Body rows start at 1 because row 0 holds the headers.
					renderTable.Cells[iRow + 1, iCol].RenderObject = rtext;
				}
			}
			renderArea.Children.Add(renderTable);
			renderArea.Children.Add(new RenderEmpty(new Unit(2, UnitTypeEnum.Mm)));
			if (er.Description != null)
				renderArea.Children.Add(new RenderText(er.Description, new Font(fontsUsed[0], FontStyle.Regular), AlignHorzEnum.Center));

			return renderArea;
		}

		/// <summary>
		/// Saves AppData to sAppDataPath, creating the folder if needed; failures are only traced,
		/// and the writer is closed afterwards either way.
		/// </summary>
		private void PrintPreview_Closing(object sender, CancelEventArgs e)
		{
			//save user settings
			if (sAppDataPath != "")
			{
				TextWriter textWriter = null;
				try
				{
					// Create Directory for Data-File if not exists
					string sAppDataDir = Path.GetDirectoryName(sAppDataPath);
					if (sAppDataDir != null && !Directory.Exists(sAppDataDir))
					{
						Directory.CreateDirectory(sAppDataDir);
					}

					// Save Application Data File
					textWriter = new StreamWriter(sAppDataPath);
					var serializer = new XmlSerializer(typeof(AppData));
					serializer.Serialize(textWriter, appData);
					textWriter.Flush();
				}
				catch (Exception ex)
				{
					Trace.WriteLine("PrintPreview_Closing Error: " + ex.Message, "ViewAndPrint");
				}

				if (textWriter != null)
				{
					textWriter.Close();
				}
			}
		}

		private void timerShowPageSelect_Tick(object sender, EventArgs e)
		{
			// Stopped first, so the tick runs only once.
			timerShowPageSelect.Stop();
			if (bDocumentLoaded)
				ShowDocumentation();
		}

		/// <summary>
		/// Both Activated and Shown call this, and bFirstActivated makes only the first call start
		/// the timer. Deferring to a timer lets the form appear before the page-selection dialog
		/// opens.
		/// </summary>
		private void PrintPreview_Activated(object sender, EventArgs e)
		{
			if (bFirstActivated)
			{
				bFirstActivated = false;
				timerShowPageSelect = new Timer();
				timerShowPageSelect.Tick += new EventHandler(timerShowPageSelect_Tick);
				timerShowPageSelect.Start();
			}
		}
		#endregion PrintPreview

		#region Fields

		private Font[] fontsUsed;
		private bool saveDocumentToPdf;
		/// <summary>
		/// Empty means no usable export path was given.
		/// </summary>
		private string saveDocumentToPdfPath = "";

		private Color cTableBackColor;
		private bool bDocumentLoaded;
		/// <summary>
		/// Cleared on the first activation so the timer starts once.
		/// </summary>
		private bool bFirstActivated = true;
		private readonly FontFamily fontBase = new FontFamily("Arial");
		/// <summary>
		/// Replaced on each generation run.
		/// </summary>
		private RenderToc toc = new RenderToc();

		private readonly AppData appData;
		private readonly string sAppDataPath;

		private Timer timerShowPageSelect;
		private readonly Container components;
		private C1.Win.C1Preview.C1PrintPreviewControl c1PrintPreviewControl1;
		private C1.C1Preview.C1PrintDocument c1PrintDocument1;
		/// <summary>
		/// Null until LoadXmlDocument succeeds.
		/// </summary>
		private Navigation nav;
		/// <summary>
		/// Created lazily by SetLocalizedText from the document's DictionaryPath.
		/// </summary>
		private TextProvider dictionary;

		#endregion Fields
	}

}
