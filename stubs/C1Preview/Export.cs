// Stand-in for ComponentOne C1Preview export (C1.C1Preview.Export): the PDF export provider,
// which hands the generated pages on to PDFsharp (NuGet PDFsharp 6.2.4). Fonts come from the
// package's own fail-safe font resolver, so no system font lookup is needed under Mono.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace C1.C1Preview.Export
{
	public abstract class ExportProvider
	{
		/// <summary>Name under which the preview's export options list the provider.</summary>
		public abstract string Name { get; }
		public abstract string DefaultExtension { get; }
		internal abstract void Export(C1PrintDocument document, string fileName);
	}

	public static class ExportProviders
	{
		public static readonly ExportProvider PdfExportProvider = new PdfExportProvider();
	}

	class PdfExportProvider : ExportProvider
	{
		public override string Name => "PdfExportProvider";
		public override string DefaultExtension => "pdf";

		internal override void Export(C1PrintDocument document, string fileName)
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
			using (var pdf = new PdfDocument())
			{
				for (int i = 0; i < document.PageCount; i++)
				{
					var page = pdf.AddPage();
					page.Width = XUnit.FromPoint(document.PaperSize.Width);
					page.Height = XUnit.FromPoint(document.PaperSize.Height);
					using (var gfx = XGraphics.FromPdfPage(page))
						document.DrawPage(new PdfCanvas(gfx), i);
				}
				pdf.Save(fileName);
			}
		}
	}

	/// <summary>Draws a page on a PDFsharp page; coordinates in points.</summary>
	class PdfCanvas : ICanvas
	{
		readonly XGraphics gfx;
		public PdfCanvas(XGraphics gfx) { this.gfx = gfx; }

		public void DrawText(string text, Font font, RectangleF rect, AlignHorzEnum align)
		{
			if (text.Trim().Length == 0) return;
			var style = (font.Bold ? XFontStyleEx.Bold : 0) | (font.Italic ? XFontStyleEx.Italic : 0);
			var xfont = new XFont(font.FontFamily.Name, font.SizeInPoints, style);
			double w = align == AlignHorzEnum.Left ? 0 : gfx.MeasureString(text, xfont).Width;
			double x = align == AlignHorzEnum.Right ? rect.Right - w : align == AlignHorzEnum.Center ? rect.X + (rect.Width - w) / 2 : rect.X;
			gfx.DrawString(text, xfont, XBrushes.Black, new XPoint(x, rect.Y), XStringFormats.TopLeft);
		}

		public void Fill(RectangleF rect, Color color)
		{
			gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(color.ToArgb())), rect.X, rect.Y, rect.Width, rect.Height);
		}

		public void Line(float x1, float y1, float x2, float y2, LineDef line)
		{
			gfx.DrawLine(new XPen(XColor.FromArgb(line.Color.ToArgb()), line.Width), x1, y1, x2, y2);
		}

		public void DrawImage(Image image, RectangleF rect)
		{
			var ms = new MemoryStream();
			image.Save(ms, ImageFormat.Png);
			ms.Position = 0;
			using (var ximage = XImage.FromStream(ms))
				gfx.DrawImage(ximage, rect.X, rect.Y, rect.Width, rect.Height);
		}
	}
}
