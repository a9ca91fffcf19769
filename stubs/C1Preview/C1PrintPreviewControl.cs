// Stand-in for ComponentOne C1Preview WinForms (C1.Win.C1Preview): the print preview control with
// its tool bars, preview pane, outline/thumbnail views and text search panel, as used by
// SilPrinter and ViewAndPrint. The pane draws the pages of a C1PrintDocument with
// System.Drawing; print and page setup go through System.Drawing.Printing, save through the
// document's export providers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Preview;
using C1.C1Preview.Export;

namespace C1.Win.C1Preview
{
	[Flags]
	public enum C1PreviewActionFlags
	{
		None = 0,
		RulersVisible = 1 << 0,
		NavigationPanelVisible = 1 << 1,
		TextSearchPanelVisible = 1 << 2,
		ThumbnailsVisible = 1 << 3,
		OutlineVisible = 1 << 4,
		ParametersPanelVisible = 1 << 5,
		PageLayout = 1 << 6,
		PageSetup = 1 << 7,
		Open = 1 << 8,
		Options = 1 << 9,
		Export = 1 << 10,
		ExternalTools = 1 << 11,
		All = (1 << 12) - 1,
	}

	public enum ZoomModeEnum { Custom, ActualSize, PageWidth, FitPage, TextWidth }

	enum ViewModeEnum { Single, Continuous, Facing, FacingContinuous }

	/// <summary>One export format offered by the preview's save action.</summary>
	public class ExporterOptions
	{
		public ExporterOptions(string providerName, string optionsFormTypeName, bool enabled1, bool enabled2, bool enabled3)
		{
			ProviderName = providerName;
			OptionsFormTypeName = optionsFormTypeName;
		}
		public string ProviderName { get; }
		public string OptionsFormTypeName { get; }
	}

	public class ExportOptionsCollection
	{
		/// <summary>
		/// Only PDF is offered here. C1Preview's export options list several formats, such as RTF,
		/// Excel and HTML as well as PDF.
		/// </summary>
		public ExporterOptions[] Content { get; set; } = { new ExporterOptions("PdfExportProvider", "", true, false, false) };
	}

	public class C1PreviewOutlineView : TreeView { }

	public class C1PreviewThumbnailView : ListView
	{
		public bool UseImageAsThumbnail { get; set; }
	}

	/// <summary>Finds a text in the document and shows the page it is on.</summary>
	public class C1PreviewTextSearchPanel : Panel
	{
		readonly TextBox text = new TextBox { Dock = DockStyle.Top };
		readonly Button find = new Button { Dock = DockStyle.Top, Text = "Find next" };
		readonly Label result = new Label { Dock = DockStyle.Top };
		internal C1PreviewPane Pane;

		public C1PreviewTextSearchPanel()
		{
			Controls.Add(result);
			Controls.Add(find);
			Controls.Add(text);
			find.Click += (s, e) => FindNext();
			text.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) FindNext(); };
		}

		void FindNext()
		{
			var doc = Pane.Document;
			if (doc == null || text.Text == "") return;
			for (int i = 1; i <= doc.PageCount; i++)
			{
				int page = (Pane.CurrentPage + i) % doc.PageCount;
				foreach (var t in doc.PageTexts(page))
					if (t.IndexOf(text.Text, StringComparison.CurrentCultureIgnoreCase) >= 0)
					{
						Pane.GoToPage(page);
						result.Text = "Page " + (page + 1);
						return;
					}
			}
			result.Text = "Not found";
		}
	}

	/// <summary>Shows the pages of a document.</summary>
	public class C1PreviewPane : Panel, ISupportInitialize
	{
		const int Gap = 10;
		// screen pixels per point at zoom 1
		const float PxPerPt = 96f / 72f;
		C1PrintDocument document;
		int currentPage;
		float zoomFactor = 1;
		ZoomModeEnum zoomMode = ZoomModeEnum.FitPage;
		ViewModeEnum viewMode = ViewModeEnum.Single;
		Point dragStart;
		readonly List<int> history = new List<int>();
		int historyIndex = -1;

		public C1PreviewPane()
		{
			AutoScroll = true;
			DoubleBuffered = true;
			BackColor = SystemColors.AppWorkspace;
		}

		public ExportOptionsCollection ExportOptions { get; } = new ExportOptionsCollection();
		public bool IntegrateExternalTools { get; set; }
		internal MouseModeEnum MouseMode { get; set; }
		internal event EventHandler StateChanged;

		public void BeginInit() { }
		public void EndInit() { }

		public C1PrintDocument Document
		{
			get { return document; }
			set
			{
				if (document != null) document.DocumentChanged -= DocumentChanged;
				document = value;
				if (document != null) document.DocumentChanged += DocumentChanged;
				DocumentChanged(this, EventArgs.Empty);
			}
		}

		void DocumentChanged(object sender, EventArgs e)
		{
			foreach (var bmp in pageImages.Values) bmp.Dispose();
			pageImages.Clear();
			currentPage = Math.Max(0, Math.Min(currentPage, PageCount - 1));
			UpdateLayout();
			StateChanged?.Invoke(this, EventArgs.Empty);
		}

		internal int PageCount => document?.PageCount ?? 0;
		internal int CurrentPage => currentPage;
		internal bool CanGoBack => historyIndex > 0;
		internal bool CanGoForward => historyIndex < history.Count - 1;

		internal void GoToPage(int page)
		{
			SetPage(page);
			if (historyIndex < 0 || history[historyIndex] != currentPage)
			{
				history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
				history.Add(currentPage);
				historyIndex = history.Count - 1;
			}
			StateChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void History(int step)
		{
			int i = historyIndex + step;
			if (i < 0 || i >= history.Count) return;
			historyIndex = i;
			SetPage(history[i]);
			StateChanged?.Invoke(this, EventArgs.Empty);
		}

		void SetPage(int page)
		{
			currentPage = Math.Max(0, Math.Min(page, PageCount - 1));
			UpdateLayout();
			if (viewMode == ViewModeEnum.Continuous || viewMode == ViewModeEnum.FacingContinuous)
			{
				var r = PageRects().Find(p => p.Key == currentPage).Value;
				AutoScrollPosition = new Point(0, r.Y - Gap);
			}
		}

		internal void SetViewMode(ViewModeEnum mode)
		{
			viewMode = mode;
			SetPage(currentPage);
		}

		internal void SetZoom(ZoomModeEnum mode, float factor)
		{
			zoomMode = mode;
			if (mode == ZoomModeEnum.Custom) zoomFactor = Math.Max(0.1f, Math.Min(factor, 8));
			UpdateLayout();
		}

		internal float Zoom
		{
			get
			{
				if (document == null) return 1;
				int across = viewMode == ViewModeEnum.Facing || viewMode == ViewModeEnum.FacingContinuous ? 2 : 1;
				float px = PxPerPt;
				float w = document.PaperSize.Width * px, h = document.PaperSize.Height * px;
				float fitWidth = (ClientSize.Width - Gap * (across + 1) - SystemInformation.VerticalScrollBarWidth) / (w * across);
				switch (zoomMode)
				{
					case ZoomModeEnum.ActualSize: return 1;
					case ZoomModeEnum.PageWidth: return Math.Max(0.1f, fitWidth);
					case ZoomModeEnum.TextWidth:
						return Math.Max(0.1f, fitWidth * document.PaperSize.Width / (document.PaperSize.Width - document.Margins.Left - document.Margins.Right));
					case ZoomModeEnum.FitPage: return Math.Max(0.1f, Math.Min(fitWidth, (ClientSize.Height - 2 * Gap) / h));
					default: return zoomFactor;
				}
			}
		}

		/// <summary>Page rectangles in pixels, scroll position not applied.</summary>
		List<KeyValuePair<int, Rectangle>> PageRects()
		{
			var rects = new List<KeyValuePair<int, Rectangle>>();
			if (PageCount == 0) return rects;
			float px = PxPerPt * Zoom;
			int w = (int)(document.PaperSize.Width * px), h = (int)(document.PaperSize.Height * px);
			bool facing = viewMode == ViewModeEnum.Facing || viewMode == ViewModeEnum.FacingContinuous;
			bool continuous = viewMode == ViewModeEnum.Continuous || viewMode == ViewModeEnum.FacingContinuous;
			int first = continuous ? 0 : facing ? currentPage - currentPage % 2 : currentPage;
			int last = continuous ? PageCount - 1 : Math.Min(PageCount - 1, facing ? first + 1 : first);
			int across = facing ? 2 : 1;
			int left = Math.Max(Gap, (ClientSize.Width - across * w - (across - 1) * Gap) / 2);
			for (int i = first; i <= last; i++)
			{
				int n = i - first;
				rects.Add(new KeyValuePair<int, Rectangle>(i, new Rectangle(left + (n % across) * (w + Gap), Gap + (n / across) * (h + Gap), w, h)));
			}
			return rects;
		}

		void UpdateLayout()
		{
			var rects = PageRects();
			int right = 0, bottom = 0;
			foreach (var r in rects) { right = Math.Max(right, r.Value.Right + Gap); bottom = Math.Max(bottom, r.Value.Bottom + Gap); }
			AutoScrollMinSize = new Size(right, bottom);
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateLayout();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var g = e.Graphics;
			foreach (var pr in PageRects())
			{
				var r = pr.Value;
				r.Offset(AutoScrollPosition);
				if (!r.IntersectsWith(e.ClipRectangle)) continue;
				g.DrawImageUnscaled(PageImage(pr.Key, r.Size), r.Location);
				g.DrawRectangle(Pens.Black, r);
			}
		}

		readonly Dictionary<int, Bitmap> pageImages = new Dictionary<int, Bitmap>();

		/// <summary>A page drawn at the given pixel size.</summary>
		Bitmap PageImage(int page, Size size)
		{
			Bitmap bmp;
			if (pageImages.TryGetValue(page, out bmp) && bmp.Size == size) return bmp;
			bmp?.Dispose();
			bmp = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
			using (var g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				document.DrawPage(new GdiCanvas(g, size.Width / document.PaperSize.Width), page);
			}
			return pageImages[page] = bmp;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			dragStart = e.Location;
			if (MouseMode == MouseModeEnum.ZoomIn || MouseMode == MouseModeEnum.ZoomOut)
				SetZoom(ZoomModeEnum.Custom, Zoom * (MouseMode == MouseModeEnum.ZoomIn ? 1.25f : 0.8f));
			else if (MouseMode == MouseModeEnum.SelectText)
				CopyTextAt(e.Location);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (MouseMode == MouseModeEnum.Hand && e.Button == MouseButtons.Left)
			{
				var p = AutoScrollPosition;
				AutoScrollPosition = new Point(-p.X - (e.X - dragStart.X), -p.Y - (e.Y - dragStart.Y));
				dragStart = e.Location;
			}
		}

		/// <summary>Copies the line of text under the mouse to the clipboard.</summary>
		void CopyTextAt(Point location)
		{
			foreach (var pr in PageRects())
			{
				var r = pr.Value;
				r.Offset(AutoScrollPosition);
				if (!r.Contains(location)) continue;
				float scale = PxPerPt * Zoom;
				var pt = new PointF((location.X - r.X) / scale, (location.Y - r.Y) / scale);
				string text = document.TextAt(pr.Key, pt);
				if (!string.IsNullOrEmpty(text)) Clipboard.SetText(text);
			}
		}
	}

	enum MouseModeEnum { Hand, SelectText, ZoomIn, ZoomOut }

	public class FileToolBar
	{
		internal FileToolBar() { }
		/// <summary>
		/// This stub hides the Open button and wires no handler to it. In C1Preview, Open loads a
		/// previously saved document from a file.
		/// </summary>
		public ToolStripButton Open { get; } = new ToolStripButton("Open") { ToolTipText = "Open", Visible = false };
		public ToolStripButton Save { get; } = new ToolStripButton("Save") { ToolTipText = "Save" };
		public ToolStripButton Print { get; } = new ToolStripButton("Print") { ToolTipText = "Print" };
		public ToolStripButton PageSetup { get; } = new ToolStripButton("Page setup") { ToolTipText = "Page setup" };
		public ToolStripButton Reflow { get; } = new ToolStripButton("Reflow") { ToolTipText = "Reflow" };
		public string ToolTipFileOpen { set { Tip(Open, value); } }
		public string ToolTipFileSave { set { Tip(Save, value); } }
		public string ToolTipPrint { set { Tip(Print, value); } }
		public string ToolTipPageSetup { set { Tip(PageSetup, value); } }
		public string ToolTipReflow { set { Tip(Reflow, value); } }
		internal static void Tip(ToolStripItem item, string text) { if (!string.IsNullOrEmpty(text)) item.ToolTipText = text; }
	}

	public class NavigationToolBar
	{
		internal NavigationToolBar() { }
		public ToolStripButton GoFirst { get; } = new ToolStripButton("|<") { ToolTipText = "First page" };
		public ToolStripButton GoPrev { get; } = new ToolStripButton("<") { ToolTipText = "Previous page" };
		public ToolStripButton GoNext { get; } = new ToolStripButton(">") { ToolTipText = "Next page" };
		public ToolStripButton GoLast { get; } = new ToolStripButton(">|") { ToolTipText = "Last page" };
		public ToolStripButton HistoryPrev { get; } = new ToolStripButton("Back") { ToolTipText = "Previous view" };
		public ToolStripButton HistoryNext { get; } = new ToolStripButton("Forward") { ToolTipText = "Next view" };
		public ToolStripLabel LblPage { get; } = new ToolStripLabel("Page");
		public ToolStripLabel LblOfPages { get; } = new ToolStripLabel(" / 0");
		internal ToolStripLabel PageNo { get; } = new ToolStripLabel("");
		public string ToolTipGoToFirstPage { set { FileToolBar.Tip(GoFirst, value); } }
		public string ToolTipGoToPrevPage { set { FileToolBar.Tip(GoPrev, value); } }
		public string ToolTipGoToNextPage { set { FileToolBar.Tip(GoNext, value); } }
		public string ToolTipGoToLastPage { set { FileToolBar.Tip(GoLast, value); } }
		public string ToolTipHistoryPrev { set { FileToolBar.Tip(HistoryPrev, value); } }
		public string ToolTipHistoryNext { set { FileToolBar.Tip(HistoryNext, value); } }
		public string ToolTipPageNo { set { FileToolBar.Tip(PageNo, value); } }
	}

	public class PageToolBar
	{
		internal PageToolBar() { }
		public ToolStripButton Single { get; } = new ToolStripButton("Single") { ToolTipText = "Single page" };
		public ToolStripButton Continuous { get; } = new ToolStripButton("Continuous") { ToolTipText = "Continuous" };
		public ToolStripButton Facing { get; } = new ToolStripButton("Facing") { ToolTipText = "Facing pages" };
		public ToolStripButton FacingContinuous { get; } = new ToolStripButton("Facing cont.") { ToolTipText = "Facing pages, continuous" };
		public string ToolTipViewSinglePage { set { FileToolBar.Tip(Single, value); } }
		public string ToolTipViewContinuous { set { FileToolBar.Tip(Continuous, value); } }
		public string ToolTipViewFacing { set { FileToolBar.Tip(Facing, value); } }
		public string ToolTipViewFacingContinuous { set { FileToolBar.Tip(FacingContinuous, value); } }
	}

	public class TextToolBar
	{
		internal TextToolBar() { }
		public ToolStripButton Hand { get; } = new ToolStripButton("Hand") { ToolTipText = "Hand tool", CheckOnClick = true, Checked = true };
		/// <summary>
		/// In this stub a click copies the one text line under the pointer to the clipboard. In
		/// C1Preview, text is selected by dragging and then copied.
		/// </summary>
		public ToolStripButton SelectText { get; } = new ToolStripButton("Select") { ToolTipText = "Copy text line", CheckOnClick = true };
		public ToolStripButton Find { get; } = new ToolStripButton("Find") { ToolTipText = "Find text" };
		public string ToolTipToolHand { set { FileToolBar.Tip(Hand, value); } }
		public string ToolTipToolTextSelect { set { FileToolBar.Tip(SelectText, value); } }
		public string ToolTipFind { set { FileToolBar.Tip(Find, value); } }
	}

	public class ZoomToolBar
	{
		internal ZoomToolBar()
		{
			foreach (int percent in new[] { 25, 50, 75, 100, 150, 200, 400 })
				DropZoomFactor.DropDownItems.Add(new ToolStripMenuItem(percent + "%") { Tag = percent / 100f });
			foreach (ZoomModeEnum mode in Enum.GetValues(typeof(ZoomModeEnum)))
				DropZoomFactor.DropDownItems.Add(new ToolStripMenuItem(mode.ToString()) { Tag = mode });
		}
		public ToolStripButton ZoomIn { get; } = new ToolStripButton("+") { ToolTipText = "Zoom in" };
		public ToolStripButton ZoomOut { get; } = new ToolStripButton("-") { ToolTipText = "Zoom out" };
		public ToolStripDropDownButton ZoomTool { get; } = new ToolStripDropDownButton("Zoom tool") { ToolTipText = "Zoom tool" };
		public ToolStripMenuItem ZoomInTool { get; } = new ToolStripMenuItem("Zoom in tool");
		public ToolStripMenuItem ZoomOutTool { get; } = new ToolStripMenuItem("Zoom out tool");
		public ToolStripDropDownButton DropZoomFactor { get; } = new ToolStripDropDownButton("Zoom") { ToolTipText = "Zoom factor" };
		public string ToolTipZoomIn { set { FileToolBar.Tip(ZoomIn, value); } }
		public string ToolTipZoomOut { set { FileToolBar.Tip(ZoomOut, value); } }
		public string ToolTipZoomTool { set { FileToolBar.Tip(ZoomTool, value); } }
		public string ToolTipToolZoomIn { set { FileToolBar.Tip(ZoomInTool, value); } }
		public string ToolTipToolZoomOut { set { FileToolBar.Tip(ZoomOutTool, value); } }
		public string ToolTipZoomFactor { set { FileToolBar.Tip(DropZoomFactor, value); } }
	}

	public class C1PreviewToolBars
	{
		internal C1PreviewToolBars() { }
		public FileToolBar File { get; } = new FileToolBar();
		public NavigationToolBar Navigation { get; } = new NavigationToolBar();
		public PageToolBar Page { get; } = new PageToolBar();
		public TextToolBar Text { get; } = new TextToolBar();
		public ZoomToolBar Zoom { get; } = new ZoomToolBar();
	}

	public class C1PrintPreviewControl : UserControl, ISupportInitialize
	{
		readonly ToolStrip toolStrip = new ToolStrip { Dock = DockStyle.Top };
		readonly TabControl navigationPanel = new TabControl { Dock = DockStyle.Left, Width = 180, Visible = false };
		readonly TabPage outlinePage = new TabPage("Outline"), thumbnailPage = new TabPage("Pages");
		C1PreviewActionFlags actions = C1PreviewActionFlags.All;

		public C1PrintPreviewControl()
		{
			var f = ToolBars.File; var n = ToolBars.Navigation; var p = ToolBars.Page; var t = ToolBars.Text; var z = ToolBars.Zoom;
			z.ZoomTool.DropDownItems.AddRange(new ToolStripItem[] { z.ZoomInTool, z.ZoomOutTool });
			toolStrip.Items.AddRange(new ToolStripItem[] {
				f.Open, f.Save, f.Print, f.PageSetup, f.Reflow, new ToolStripSeparator(),
				n.GoFirst, n.GoPrev, n.LblPage, n.PageNo, n.LblOfPages, n.GoNext, n.GoLast, n.HistoryPrev, n.HistoryNext, new ToolStripSeparator(),
				p.Single, p.Continuous, p.Facing, p.FacingContinuous, new ToolStripSeparator(),
				z.ZoomOut, z.DropZoomFactor, z.ZoomIn, z.ZoomTool, new ToolStripSeparator(),
				t.Hand, t.SelectText, t.Find });

			PreviewPane.Dock = DockStyle.Fill;
			PreviewTextSearchPanel.Pane = PreviewPane;
			outlinePage.Controls.Add(PreviewOutlineView);
			thumbnailPage.Controls.Add(PreviewThumbnailView);
			navigationPanel.TabPages.AddRange(new[] { outlinePage, thumbnailPage });
			// Thumbnails are plain page-number items in this stub. C1Preview's thumbnail view
			// draws a small image of each page.
			PreviewThumbnailView.View = View.List;
			Controls.Add(PreviewPane);
			Controls.Add(PreviewTextSearchPanel);
			Controls.Add(navigationPanel);
			Controls.Add(toolStrip);

			f.Print.Click += (s, e) => Print();
			f.PageSetup.Click += (s, e) => PageSetup();
			f.Reflow.Click += (s, e) => PreviewPane.Document?.Generate();
			f.Save.Click += (s, e) => Save();
			n.GoFirst.Click += (s, e) => PreviewPane.GoToPage(0);
			n.GoPrev.Click += (s, e) => PreviewPane.GoToPage(PreviewPane.CurrentPage - 1);
			n.GoNext.Click += (s, e) => PreviewPane.GoToPage(PreviewPane.CurrentPage + 1);
			n.GoLast.Click += (s, e) => PreviewPane.GoToPage(PreviewPane.PageCount - 1);
			n.HistoryPrev.Click += (s, e) => PreviewPane.History(-1);
			n.HistoryNext.Click += (s, e) => PreviewPane.History(1);
			p.Single.Click += (s, e) => PreviewPane.SetViewMode(ViewModeEnum.Single);
			p.Continuous.Click += (s, e) => PreviewPane.SetViewMode(ViewModeEnum.Continuous);
			p.Facing.Click += (s, e) => PreviewPane.SetViewMode(ViewModeEnum.Facing);
			p.FacingContinuous.Click += (s, e) => PreviewPane.SetViewMode(ViewModeEnum.FacingContinuous);
			z.ZoomIn.Click += (s, e) => PreviewPane.SetZoom(ZoomModeEnum.Custom, PreviewPane.Zoom * 1.25f);
			z.ZoomOut.Click += (s, e) => PreviewPane.SetZoom(ZoomModeEnum.Custom, PreviewPane.Zoom * 0.8f);
			z.ZoomInTool.Click += (s, e) => SetMouseMode(MouseModeEnum.ZoomIn);
			z.ZoomOutTool.Click += (s, e) => SetMouseMode(MouseModeEnum.ZoomOut);
			t.Hand.Click += (s, e) => SetMouseMode(MouseModeEnum.Hand);
			t.SelectText.Click += (s, e) => SetMouseMode(MouseModeEnum.SelectText);
			t.Find.Click += (s, e) => PreviewTextSearchPanel.Visible = !PreviewTextSearchPanel.Visible;
			z.DropZoomFactor.DropDownItemClicked += (s, e) =>
			{
				if (e.ClickedItem.Tag is ZoomModeEnum mode) PreviewPane.SetZoom(mode, PreviewPane.Zoom);
				else if (e.ClickedItem.Tag is float factor) PreviewPane.SetZoom(ZoomModeEnum.Custom, factor);
			};
			PreviewOutlineView.AfterSelect += (s, e) => { if (e.Node?.Tag is int page) PreviewPane.GoToPage(page); };
			PreviewThumbnailView.ItemActivate += (s, e) => { if (PreviewThumbnailView.FocusedItem?.Tag is int page) PreviewPane.GoToPage(page); };
			PreviewPane.StateChanged += (s, e) => UpdateState();
			AvailablePreviewActions = C1PreviewActionFlags.All;
		}

		public C1PreviewToolBars ToolBars { get; } = new C1PreviewToolBars();
		public C1PreviewPane PreviewPane { get; } = new C1PreviewPane();
		public C1PreviewOutlineView PreviewOutlineView { get; } = new C1PreviewOutlineView();
		public C1PreviewThumbnailView PreviewThumbnailView { get; } = new C1PreviewThumbnailView();
		public C1PreviewTextSearchPanel PreviewTextSearchPanel { get; } = new C1PreviewTextSearchPanel { Dock = DockStyle.Right, Width = 200, Visible = false };

		public bool NavigationPanelVisible
		{
			get { return navigationPanel.Visible; }
			set { navigationPanel.Visible = value; }
		}

		/// <summary>Which actions the tool bars and panels offer.</summary>
		public C1PreviewActionFlags AvailablePreviewActions
		{
			get { return actions; }
			set
			{
				actions = value;
				ToolBars.File.PageSetup.Visible = (value & C1PreviewActionFlags.PageSetup) != 0;
				ToolBars.File.Save.Visible = (value & C1PreviewActionFlags.Export) != 0;
				ToolBars.Text.Find.Visible = (value & C1PreviewActionFlags.TextSearchPanelVisible) != 0;
				// The flags only hide things in this stub: tabs removed here are never added back
				// when the flags are set again. RulersVisible, Options, PageLayout and
				// ExternalTools have no effect, and there are no rulers, unlike
				// C1PrintPreviewControl, which shows rulers along the preview pane.
				if ((value & C1PreviewActionFlags.OutlineVisible) == 0) navigationPanel.TabPages.Remove(outlinePage);
				if ((value & C1PreviewActionFlags.ThumbnailsVisible) == 0) navigationPanel.TabPages.Remove(thumbnailPage);
			}
		}

		public void BeginInit() { }
		public void EndInit() { }

		void SetMouseMode(MouseModeEnum mode)
		{
			PreviewPane.MouseMode = mode;
			ToolBars.Text.Hand.Checked = mode == MouseModeEnum.Hand;
			ToolBars.Text.SelectText.Checked = mode == MouseModeEnum.SelectText;
			ToolBars.Zoom.ZoomInTool.Checked = mode == MouseModeEnum.ZoomIn;
			ToolBars.Zoom.ZoomOutTool.Checked = mode == MouseModeEnum.ZoomOut;
		}

		/// <summary>Page number, navigation buttons, outline and thumbnails after a change of document or page.</summary>
		void UpdateState()
		{
			var pane = PreviewPane;
			var n = ToolBars.Navigation;
			n.PageNo.Text = pane.PageCount > 0 ? (pane.CurrentPage + 1).ToString() : "";
			n.LblOfPages.Text = " / " + pane.PageCount;
			n.GoFirst.Enabled = n.GoPrev.Enabled = pane.CurrentPage > 0;
			n.GoNext.Enabled = n.GoLast.Enabled = pane.CurrentPage < pane.PageCount - 1;
			n.HistoryPrev.Enabled = pane.CanGoBack;
			n.HistoryNext.Enabled = pane.CanGoForward;
			if (PreviewThumbnailView.Items.Count != pane.PageCount)
			{
				PreviewThumbnailView.Items.Clear();
				for (int i = 0; i < pane.PageCount; i++)
					PreviewThumbnailView.Items.Add(new ListViewItem((i + 1).ToString()) { Tag = i });
				PreviewOutlineView.Nodes.Clear();
				if (pane.Document != null)
					foreach (var entry in pane.Document.Outline())
						PreviewOutlineView.Nodes.Add(new TreeNode(entry.Key) { Tag = entry.Value });
			}
		}

		void Print()
		{
			var doc = PreviewPane.Document;
			if (doc == null) return;
			try
			{
				using (var pd = doc.CreatePrintDocument())
				using (var dialog = new PrintDialog { Document = pd, AllowSomePages = true, UseEXDialog = true })
				{
					pd.PrinterSettings.MinimumPage = 1;
					pd.PrinterSettings.MaximumPage = doc.PageCount;
					pd.PrinterSettings.FromPage = 1;
					pd.PrinterSettings.ToPage = doc.PageCount;
					if (dialog.ShowDialog(this) == DialogResult.OK)
						pd.Print();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void PageSetup()
		{
			var doc = PreviewPane.Document;
			if (doc == null) return;
			try
			{
				using (var dialog = new PageSetupDialog { PageSettings = doc.CurrentPageSettings() })
					if (dialog.ShowDialog(this) == DialogResult.OK)
						doc.ApplyPageSettings(dialog.PageSettings);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Page setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>Saves the document in one of the export formats the pane's export options name.</summary>
		void Save()
		{
			var doc = PreviewPane.Document;
			if (doc == null) return;
			var providers = new List<ExportProvider>();
			// Only an option naming the PDF provider is recognized in this stub; C1Preview maps
			// each listed export format to its own provider.
			foreach (var option in PreviewPane.ExportOptions.Content)
				if (option.ProviderName == ExportProviders.PdfExportProvider.Name)
					providers.Add(ExportProviders.PdfExportProvider);
			if (providers.Count == 0) return;
			var filter = string.Join("|", providers.ConvertAll(pr => pr.DefaultExtension.ToUpperInvariant() + " (*." + pr.DefaultExtension + ")|*." + pr.DefaultExtension));
			using (var dialog = new SaveFileDialog { Filter = filter })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK) return;
				try
				{
					doc.Export(dialog.FileName, providers[dialog.FilterIndex - 1], OutputRange.All, false);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
	}
}
