// Stand-in for ComponentOne C1Preview (C1.C1Preview): the layout engine behind C1PrintDocument.
// Render objects become blocks of drawing operations in points; the paginator puts them on pages
// honouring the split behaviours, page breaks and repeated table headers. Pages are drawn on a
// canvas: System.Drawing for preview and printing, PDFsharp for PDF export.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;

namespace C1.C1Preview
{
	interface ICanvas
	{
		void DrawText(string text, Font font, RectangleF rect, AlignHorzEnum align);
		void Fill(RectangleF rect, Color color);
		void Line(float x1, float y1, float x2, float y2, LineDef line);
		void DrawImage(Image image, RectangleF rect);
	}

	/// <summary>What a page needs to fill in tags such as [PageNo].</summary>
	class PageInfo
	{
		public int PageNo, PageCount;
		public TagCollection Tags;
	}

	abstract class Op
	{
		public abstract void Draw(ICanvas canvas, PageInfo page);
		public abstract Op Offset(float dx, float dy);
	}

	class TextOp : Op
	{
		public readonly string Text; readonly Font font; readonly RectangleF rect; readonly AlignHorzEnum align;
		public TextOp(string text, Font font, RectangleF rect, AlignHorzEnum align) { Text = text; this.font = font; this.rect = rect; this.align = align; }
		public RectangleF Rect => rect;
		public override void Draw(ICanvas canvas, PageInfo page)
		{
			string text = Regex.Replace(Text, @"\[(\w+)\]", m =>
			{
				if (m.Groups[1].Value == "PageNo") return page.PageNo.ToString();
				if (m.Groups[1].Value == "PageCount") return page.PageCount.ToString();
				var tag = page.Tags?[m.Groups[1].Value];
				return tag != null ? Convert.ToString(tag.Value) : m.Value;
			});
			canvas.DrawText(text, font, rect, align);
		}
		public override Op Offset(float dx, float dy) => new TextOp(Text, font, new RectangleF(rect.X + dx, rect.Y + dy, rect.Width, rect.Height), align);
	}

	class FillOp : Op
	{
		readonly RectangleF rect; readonly Color color;
		public FillOp(RectangleF rect, Color color) { this.rect = rect; this.color = color; }
		public override void Draw(ICanvas canvas, PageInfo page) => canvas.Fill(rect, color);
		public override Op Offset(float dx, float dy) => new FillOp(new RectangleF(rect.X + dx, rect.Y + dy, rect.Width, rect.Height), color);
	}

	class LineOp : Op
	{
		readonly float x1, y1, x2, y2; readonly LineDef line;
		public LineOp(float x1, float y1, float x2, float y2, LineDef line) { this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2; this.line = line; }
		public override void Draw(ICanvas canvas, PageInfo page) => canvas.Line(x1, y1, x2, y2, line);
		public override Op Offset(float dx, float dy) => new LineOp(x1 + dx, y1 + dy, x2 + dx, y2 + dy, line);
	}

	class ImageOp : Op
	{
		readonly Image image; readonly RectangleF rect;
		public ImageOp(Image image, RectangleF rect) { this.image = image; this.rect = rect; }
		public override void Draw(ICanvas canvas, PageInfo page) => canvas.DrawImage(image, rect);
		public override Op Offset(float dx, float dy) => new ImageOp(image, new RectangleF(rect.X + dx, rect.Y + dy, rect.Width, rect.Height));
	}

	/// <summary>Text measuring in points with System.Drawing (pixel fonts, one pixel per point).</summary>
	static class Measure
	{
		static readonly Graphics g = Graphics.FromImage(new Bitmap(1, 1));

		public static float LineHeight(Font font)
		{
			return font.SizeInPoints * font.FontFamily.GetLineSpacing(font.Style) / font.FontFamily.GetEmHeight(font.Style);
		}

		/// <summary>The font at scale pixels per point.</summary>
		public static Font Scaled(Font font, float scale)
		{
			return new Font(font.FontFamily, font.SizeInPoints * scale, font.Style, GraphicsUnit.Pixel);
		}

		public static float Width(string text, Font font)
		{
			lock (g)
				using (var f = Scaled(font, 1))
					return g.MeasureString(text, f, PointF.Empty, StringFormat.GenericTypographic).Width;
		}

		/// <summary>Splits text into lines at line breaks and, where a line is too wide, between words.</summary>
		public static List<string> Wrap(string text, Font font, float width)
		{
			var lines = new List<string>();
			foreach (string para in text.Replace("\r\n", "\n").Split('\n'))
			{
				string line = "";
				foreach (string word in para.Split(' '))
				{
					string next = line.Length == 0 ? word : line + " " + word;
					if (line.Length > 0 && Width(next, font) > width)
					{
						lines.Add(line);
						line = word;
					}
					else
						line = next;
				}
				lines.Add(line);
			}
			return lines;
		}
	}

	class LayoutContext
	{
		public UnitTypeEnum Unit;
		public Dictionary<RenderObject, int> Pages = new Dictionary<RenderObject, int>();
		public int? PageOf(RenderObject ro) { int p; return ro != null && Pages.TryGetValue(ro, out p) ? p : (int?)null; }
	}

	/// <summary>A laid out piece: a leaf of drawing operations, or children stacked top to bottom.</summary>
	class Block
	{
		public float Height;
		public List<Op> Ops;
		public List<Block> Children;
		public float X, Width, InnerX, InnerWidth, PadTop, PadBottom;
		public Color Back = Color.Empty;
		public LineDef Left, Top, Right, Bottom;
		public SplitBehaviorEnum Split = SplitBehaviorEnum.SplitIfNeeded;
		public bool PageBreakBefore;
		public List<Block> Header;
		public RenderObject Source;

		public static Block Leaf(float height, params Op[] ops)
		{
			return new Block { Height = height, Ops = new List<Op>(ops), Split = SplitBehaviorEnum.Never };
		}

		public static Block Composite(RenderObject ro, float x, float width, LayoutContext ctx)
		{
			var s = ro.Style;
			float pl = s.Padding.Left?.ToPoints(width, ctx.Unit) ?? 0, pr = s.Padding.Right?.ToPoints(width, ctx.Unit) ?? 0;
			var b = new Block
			{
				Children = new List<Block>(), Source = ro, Split = ro.SplitVertBehavior,
				X = x, Width = width, InnerX = x + pl, InnerWidth = Math.Max(1, width - pl - pr),
				PadTop = s.Padding.Top?.ToPoints(0, ctx.Unit) ?? 0, PadBottom = s.Padding.Bottom?.ToPoints(0, ctx.Unit) ?? 0,
				Back = s.BackColor, Left = s.Borders.Left, Top = s.Borders.Top, Right = s.Borders.Right, Bottom = s.Borders.Bottom,
			};
			b.Height = b.PadTop + b.PadBottom;
			return b;
		}

		public void Add(Block child)
		{
			Children.Add(child);
			Height += child.Height;
		}

		/// <summary>Background and borders of the part of this block between top and bottom.</summary>
		public void Decorate(List<Op> ops, int index, float top, float bottom, bool first, bool last)
		{
			var deco = new List<Op>();
			var rect = new RectangleF(X, top, Width, bottom - top);
			if (!Back.IsEmpty) deco.Add(new FillOp(rect, Back));
			AddBorders(deco, rect, Left, first ? Top : null, Right, last ? Bottom : null);
			ops.InsertRange(index, deco);
		}

		public static void AddBorders(List<Op> ops, RectangleF r, LineDef left, LineDef top, LineDef right, LineDef bottom)
		{
			if (left != null && left.Width > 0) ops.Add(new LineOp(r.Left, r.Top, r.Left, r.Bottom, left));
			if (top != null && top.Width > 0) ops.Add(new LineOp(r.Left, r.Top, r.Right, r.Top, top));
			if (right != null && right.Width > 0) ops.Add(new LineOp(r.Right, r.Top, r.Right, r.Bottom, right));
			if (bottom != null && bottom.Width > 0) ops.Add(new LineOp(r.Left, r.Bottom, r.Right, r.Bottom, bottom));
		}

		/// <summary>The whole block as one leaf (for table cells, page headers and footers).</summary>
		public Block Flatten()
		{
			if (Children == null) return this;
			var leaf = Leaf(Height);
			float y = PadTop;
			foreach (var child in Children)
			{
				foreach (var op in child.Flatten().Ops) leaf.Ops.Add(op.Offset(0, y));
				y += child.Height;
			}
			Decorate(leaf.Ops, 0, 0, Height, true, true);
			return leaf;
		}
	}

	/// <summary>Puts blocks on pages of the body area.</summary>
	class Paginator
	{
		class Fragment { public Block Block; public int Page, Index; public float Top; public bool First = true, RepeatHeader; }

		readonly float top, bottom;
		readonly LayoutContext ctx;
		readonly List<Fragment> open = new List<Fragment>();
		public readonly List<List<Op>> Pages = new List<List<Op>>();
		float y;

		public Paginator(float top, float bottom, LayoutContext ctx)
		{
			this.top = top; this.bottom = bottom; this.ctx = ctx;
			Pages.Add(new List<Op>());
			y = top;
		}

		List<Op> Current => Pages[Pages.Count - 1];
		bool AtTop => y <= top + 0.01f;

		void NewPage()
		{
			for (int i = open.Count - 1; i >= 0; i--)
				open[i].Block.Decorate(Pages[open[i].Page], open[i].Index, open[i].Top, y, open[i].First, false);
			Pages.Add(new List<Op>());
			y = top;
			foreach (var f in open)
			{
				f.Page = Pages.Count - 1; f.Index = Current.Count; f.Top = y; f.First = false;
				if (f.RepeatHeader) foreach (var h in f.Block.Header) Emit(h);
			}
		}

		void Emit(Block leaf)
		{
			foreach (var op in leaf.Ops) Current.Add(op.Offset(0, y));
			y += leaf.Height;
		}

		public void Place(Block b)
		{
			if (b.PageBreakBefore && (!AtTop || Current.Count > 0)) NewPage();
			if (b.Height > bottom - y + 0.01f && !AtTop)
			{
				bool fitsPage = b.Height <= bottom - top;
				if (b.Split == SplitBehaviorEnum.SplitNewPageIfNeeded || (fitsPage && (b.Split == SplitBehaviorEnum.Never || b.Split == SplitBehaviorEnum.SplitIfLarge || b.Children == null)))
					NewPage();
			}
			if (b.Source != null && !ctx.Pages.ContainsKey(b.Source)) ctx.Pages[b.Source] = Pages.Count - 1;
			if (b.Children == null)
			{
				Emit(b);
				return;
			}
			var f = new Fragment { Block = b, Page = Pages.Count - 1, Index = Current.Count, Top = y };
			open.Add(f);
			y += b.PadTop;
			int n = 0;
			foreach (var child in b.Children)
			{
				Place(child);
				if (b.Header != null && ++n == b.Header.Count) f.RepeatHeader = true;
			}
			y += b.PadBottom;
			open.Remove(f);
			b.Decorate(Pages[f.Page], f.Index, f.Top, y, f.First, true);
		}
	}

	/// <summary>Draws pages with System.Drawing (preview and printer) at scale device pixels per point.</summary>
	class GdiCanvas : ICanvas
	{
		readonly Graphics g;
		readonly float k;
		public GdiCanvas(Graphics g, float scale) { this.g = g; k = scale; g.PageUnit = GraphicsUnit.Pixel; }

		RectangleF Scale(RectangleF r) => new RectangleF(r.X * k, r.Y * k, r.Width * k, r.Height * k);

		public void DrawText(string text, Font font, RectangleF rect, AlignHorzEnum align)
		{
			float w = align == AlignHorzEnum.Left ? 0 : Measure.Width(text, font);
			float x = align == AlignHorzEnum.Right ? rect.Right - w : align == AlignHorzEnum.Center ? rect.X + (rect.Width - w) / 2 : rect.X;
			// Text is always drawn in black here, because the brush is fixed; the real C1Preview
			// style carries a text colour, and this stub has no counterpart for it.
			using (var f = Measure.Scaled(font, k))
				g.DrawString(text, f, Brushes.Black, x * k, rect.Y * k, StringFormat.GenericTypographic);
		}

		public void Fill(RectangleF rect, Color color)
		{
			using (var brush = new SolidBrush(color)) g.FillRectangle(brush, Scale(rect));
		}

		public void Line(float x1, float y1, float x2, float y2, LineDef line)
		{
			using (var pen = new Pen(line.Color, Math.Max(1, line.Width * k))) g.DrawLine(pen, x1 * k, y1 * k, x2 * k, y2 * k);
		}

		public void DrawImage(Image image, RectangleF rect)
		{
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(image, Scale(rect));
		}
	}
}
