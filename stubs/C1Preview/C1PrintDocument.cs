// Stand-in for ComponentOne C1Preview (C1.C1Preview.C1PrintDocument): a document of render
// objects that Generate() lays out on A4 pages (Layout.cs), with page header and footer, tags,
// printing through System.Drawing.Printing and export through C1.C1Preview.Export providers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using C1.C1Preview.Export;

namespace C1.C1Preview
{
	public class PageLayout
	{
		public RenderObject PageHeader { get; set; }
		public RenderObject PageFooter { get; set; }
	}

	public class PageLayouts
	{
		public bool PrintHeaderOnFirstPage { get; set; } = true;
		public bool PrintFooterOnFirstPage { get; set; } = true;
	}

	public class C1PrintDocument : Component, ISupportInitialize
	{
		const float Gap = 6;
		List<List<Op>> pages = new List<List<Op>>();
		Block header, footer;
		Dictionary<RenderObject, int> pageOf = new Dictionary<RenderObject, int>();

		public RenderArea Body { get; } = new RenderArea();
		public UnitTypeEnum DefaultUnit { get; set; } = UnitTypeEnum.Inch;
		public Style Style { get; } = new Style();
		public TagCollection Tags { get; } = new TagCollection();
		public PageLayout PageLayout { get; } = new PageLayout();
		public PageLayouts PageLayouts { get; } = new PageLayouts();

		// paper and margins in points; A4 portrait with 20 mm margins until page setup changes them
		internal SizeF PaperSize { get; set; } = new SizeF(595.3f, 841.9f);
		internal RectangleF Margins { get; set; } = RectangleF.FromLTRB(56.7f, 56.7f, 56.7f, 56.7f);

		/// <summary>Number of generated pages.</summary>
		public int PageCount => pages.Count;

		/// <summary>Raised after Generate() so that views can show the new pages.</summary>
		internal event EventHandler DocumentChanged;

		public void BeginInit() { }
		public void EndInit() { }

		public void Clear()
		{
			Body.Children.Clear();
			Tags.Clear();
			pages = new List<List<Op>>();
			DocumentChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Lays the body out on pages; two passes so that contents lists know their page numbers.</summary>
		public void Generate()
		{
			var font = Style.Font ?? new Font(FontFamily.GenericSansSerif, 10);
			float left = Margins.Left, width = PaperSize.Width - Margins.Left - Margins.Right;
			var known = new Dictionary<RenderObject, int>();
			for (int pass = 0; pass < 2; pass++)
			{
				var ctx = new LayoutContext { Unit = DefaultUnit, Pages = known };
				header = PageLayout.PageHeader?.Layout(ctx, left, width, font).Flatten();
				footer = PageLayout.PageFooter?.Layout(ctx, left, width, font).Flatten();
				var body = Body.Layout(ctx, left, width, font);
				ctx.Pages = new Dictionary<RenderObject, int>();
				float top = Margins.Top + (header != null ? header.Height + Gap : 0);
				float bottom = PaperSize.Height - Margins.Bottom - (footer != null ? footer.Height + Gap : 0);
				var paginator = new Paginator(top, bottom, ctx);
				paginator.Place(body);
				pages = paginator.Pages;
				known = pageOf = ctx.Pages;
			}
			DocumentChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Draws page index (0-based) in points, page corner at (0, 0).</summary>
		internal void DrawPage(ICanvas canvas, int index)
		{
			var info = new PageInfo { PageNo = index + 1, PageCount = pages.Count, Tags = Tags };
			foreach (var op in pages[index]) op.Draw(canvas, info);
			if (header != null && (index > 0 || PageLayouts.PrintHeaderOnFirstPage))
				foreach (var op in header.Ops) op.Offset(0, Margins.Top).Draw(canvas, info);
			if (footer != null && (index > 0 || PageLayouts.PrintFooterOnFirstPage))
				foreach (var op in footer.Ops) op.Offset(0, PaperSize.Height - Margins.Bottom - footer.Height).Draw(canvas, info);
		}

		/// <summary>The texts on a page, for searching.</summary>
		internal IEnumerable<string> PageTexts(int index)
		{
			foreach (var op in pages[index])
				if (op is TextOp t) yield return t.Text;
		}

		/// <summary>The line of text at a point (in points) of a page, or null.</summary>
		internal string TextAt(int index, PointF point)
		{
			foreach (var op in pages[index])
				if (op is TextOp t && t.Rect.Contains(point)) return t.Text;
			return null;
		}

		/// <summary>Entries of the contents lists in the body with their 0-based pages.</summary>
		internal List<KeyValuePair<string, int>> Outline()
		{
			var entries = new List<KeyValuePair<string, int>>();
			Action<RenderObject> walk = null;
			walk = ro =>
			{
				if (ro is RenderArea area) foreach (var child in area.Children) walk(child);
				if (ro is RenderToc toc)
					foreach (var item in toc.Items)
						if (pageOf.TryGetValue(item.Item2, out int page)) entries.Add(new KeyValuePair<string, int>(item.Item1, page));
			};
			walk(Body);
			return entries;
		}

		public void Export(string fileName, ExportProvider provider, OutputRange range, bool showOptions)
		{
			if (pages.Count == 0) Generate();
			provider.Export(this, fileName);
		}

		/// <summary>A System.Drawing.Printing document that prints the generated pages.</summary>
		internal PrintDocument CreatePrintDocument()
		{
			var pd = new PrintDocument { DocumentName = "C1PrintDocument", OriginAtMargins = false };
			pd.DefaultPageSettings.PaperSize = new PaperSize("Document", (int)(PaperSize.Width * 100 / 72), (int)(PaperSize.Height * 100 / 72));
			int page = 0;
			pd.BeginPrint += (s, e) => page = pd.PrinterSettings.PrintRange == PrintRange.SomePages ? pd.PrinterSettings.FromPage - 1 : 0;
			pd.PrintPage += (s, e) =>
			{
				DrawPage(new GdiCanvas(e.Graphics, e.Graphics.DpiX / 72f), page++);
				int last = pd.PrinterSettings.PrintRange == PrintRange.SomePages ? Math.Min(pd.PrinterSettings.ToPage, pages.Count) : pages.Count;
				e.HasMorePages = page < last;
			};
			return pd;
		}

		/// <summary>Takes paper and margins from page settings (hundredths of an inch) and lays the document out again.</summary>
		internal void ApplyPageSettings(PageSettings settings)
		{
			float w = settings.PaperSize.Width * 0.72f, h = settings.PaperSize.Height * 0.72f;
			PaperSize = settings.Landscape ? new SizeF(h, w) : new SizeF(w, h);
			var m = settings.Margins;
			Margins = RectangleF.FromLTRB(m.Left * 0.72f, m.Top * 0.72f, m.Right * 0.72f, m.Bottom * 0.72f);
			Generate();
		}

		internal PageSettings CurrentPageSettings()
		{
			return new PageSettings
			{
				PaperSize = new PaperSize("Document", (int)(PaperSize.Width / 0.72f), (int)(PaperSize.Height / 0.72f)),
				Margins = new Margins((int)(Margins.Left / 0.72f), (int)(Margins.Right / 0.72f), (int)(Margins.Top / 0.72f), (int)(Margins.Bottom / 0.72f)),
			};
		}
	}
}
