// Stand-in for ComponentOne C1Preview (C1.C1Preview): the render objects, styles and units of the
// C1PrintDocument model, with only the members that 046 SilPrinter and ViewAndPrint use.
// Each object lays itself out into blocks of drawing operations (Layout.cs) that are paged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace C1.C1Preview
{
	public enum UnitTypeEnum { Point, Mm, Cm, Inch }
	public enum DimensionEnum { Percentage }
	public enum AlignHorzEnum { Left, Center, Right }
	public enum AlignVertEnum { Top, Center, Bottom }
	public enum ImageAlignHorzEnum { Left, Center, Right }
	public enum ImageAlignVertEnum { Top, Center, Bottom }
	public enum SplitBehaviorEnum { SplitIfNeeded, Never, SplitIfLarge, SplitNewPageIfNeeded }
	public enum TableHeaderEnum { None, All }
	public enum BreakEnum { None, Page }

	/// <summary>A length: absolute, a percentage of the parent, or an expression such as "page.width/2-width/2".</summary>
	public class Unit
	{
		readonly double value;
		readonly UnitTypeEnum? type;
		readonly bool percent;
		readonly string expression;

		public Unit(double value) { this.value = value; }
		public Unit(double value, UnitTypeEnum type) { this.value = value; this.type = type; }
		public Unit(double value, DimensionEnum dimension) { this.value = value; percent = true; }
		Unit(string expression) { this.expression = expression; }

		/// <summary>
		/// In this stub only a number followed by % is read as a length. Any other string, such as
		/// "10mm", is kept as an expression, and Expr throws a FormatException when it is
		/// evaluated. The real C1Preview Unit accepts strings that carry a unit suffix.
		/// </summary>
		public static implicit operator Unit(string s)
		{
			s = s.Trim();
			double d;
			if (s.EndsWith("%") && double.TryParse(s.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return new Unit(d, DimensionEnum.Percentage);
			return new Unit(s);
		}

		internal static float Points(double v, UnitTypeEnum t)
		{
			switch (t)
			{
				case UnitTypeEnum.Mm: return (float)(v * 72 / 25.4);
				case UnitTypeEnum.Cm: return (float)(v * 72 / 2.54);
				case UnitTypeEnum.Inch: return (float)(v * 72);
				default: return (float)v;
			}
		}

		/// <summary>Value in points; percentages refer to parent, expressions see page.width and width.</summary>
		internal float ToPoints(float parent, UnitTypeEnum defaultUnit, float pageWidth = 0, float ownWidth = 0)
		{
			if (percent) return (float)(parent * value / 100);
			if (expression != null) return new Expr(expression, pageWidth, ownWidth).Eval();
			return Points(value, type ?? defaultUnit);
		}

		/// <summary>Arithmetic on numbers, page.width and width (+ - * / and brackets).</summary>
		class Expr
		{
			readonly string s; int i; readonly float pageWidth, width;
			public Expr(string s, float pageWidth, float width) { this.s = s.Replace(" ", "").ToLowerInvariant(); this.pageWidth = pageWidth; this.width = width; }
			public float Eval() { float v = Sum(); if (i != s.Length) throw new FormatException("Unit expression: " + s); return v; }
			float Sum()
			{
				float v = Product();
				while (i < s.Length && (s[i] == '+' || s[i] == '-')) { char op = s[i++]; float r = Product(); v = op == '+' ? v + r : v - r; }
				return v;
			}
			float Product()
			{
				float v = Factor();
				while (i < s.Length && (s[i] == '*' || s[i] == '/')) { char op = s[i++]; float r = Factor(); v = op == '*' ? v * r : v / r; }
				return v;
			}
			float Factor()
			{
				if (s[i] == '-') { i++; return -Factor(); }
				if (s[i] == '(') { i++; float v = Sum(); i++; return v; }
				int start = i;
				while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
				string tok = s.Substring(start, i - start);
				if (tok == "page.width") return pageWidth;
				if (tok == "width") return width;
				return float.Parse(tok, CultureInfo.InvariantCulture);
			}
		}
	}

	public class LineDef
	{
		public LineDef(Color color) : this(color, 0.5f) { }
		LineDef(Color color, float width) { Color = color; Width = width; }
		public Color Color { get; }
		internal float Width { get; }
		public static LineDef Default => new LineDef(Color.Black, 0.5f);
		public static LineDef Empty => new LineDef(Color.Empty, 0);
	}

	/// <summary>Borders; null means not set here.</summary>
	public class Borders
	{
		public LineDef Left { get; set; }
		public LineDef Top { get; set; }
		public LineDef Right { get; set; }
		public LineDef Bottom { get; set; }
	}

	/// <summary>Padding; null means not set here.</summary>
	public class Padding
	{
		public Unit Left { get; set; }
		public Unit Top { get; set; }
		public Unit Right { get; set; }
		public Unit Bottom { get; set; }
		public Unit All { get { return Top; } set { Left = Top = Right = Bottom = value; } }
	}

	public class ImageAlign
	{
		public bool KeepAspectRatio { get; set; } = true;
		public bool StretchHorz { get; set; }
		public bool StretchVert { get; set; }
		public bool TileHorz { get; set; }
		public bool TileVert { get; set; }
		public ImageAlignHorzEnum AlignHorz { get; set; }
		public ImageAlignVertEnum AlignVert { get; set; }
	}

	/// <summary>Style of an object; unset values come from the enclosing object (font) or have no effect.</summary>
	public class Style
	{
		public Font Font { get; set; }
		public Color BackColor { get; set; } = Color.Empty;
		public Borders Borders { get; } = new Borders();
		public Padding Padding { get; } = new Padding();
		public AlignHorzEnum? TextAlignHorz { get; set; }
		public AlignVertEnum? TextAlignVert { get; set; }
		public ImageAlign ImageAlign { get; } = new ImageAlign();
	}

	public class C1Anchor
	{
		public C1Anchor(string name) { Name = name; }
		public string Name { get; }
	}

	public class C1AnchorCollection : List<C1Anchor> { }

	public abstract class RenderObject
	{
		public Style Style { get; } = new Style();
		public Unit Width { get; set; }
		public Unit Height { get; set; }
		public Unit X { get; set; }
		public SplitBehaviorEnum SplitVertBehavior { get; set; } = SplitBehaviorEnum.SplitIfNeeded;
		public C1AnchorCollection Anchors { get; } = new C1AnchorCollection();

		internal abstract Block Layout(LayoutContext ctx, float x, float width, Font font);
	}

	public class RenderObjectCollection : IEnumerable<RenderObject>
	{
		readonly List<RenderObject> list = new List<RenderObject>();
		public void Add(RenderObject ro) { list.Add(ro); }
		public void Clear() { list.Clear(); }
		public IEnumerator<RenderObject> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	/// <summary>A container whose children stack from top to bottom.</summary>
	public class RenderArea : RenderObject
	{
		public RenderObjectCollection Children { get; } = new RenderObjectCollection();

		/// <summary>
		/// The area's height comes only from its children and its padding: a Height set on the
		/// object is never read here. The real C1Preview uses a set height for the area.
		/// </summary>
		internal override Block Layout(LayoutContext ctx, float x, float width, Font font)
		{
			font = Style.Font ?? font;
			if (Width != null) width = Width.ToPoints(width, ctx.Unit);
			var b = Block.Composite(this, x, width, ctx);
			foreach (var child in Children)
				b.Add(child.Layout(ctx, b.InnerX, b.InnerWidth, font));
			return b;
		}
	}

	public class RenderText : RenderObject
	{
		public RenderText(string text) { Text = text; }
		public RenderText(string text, Font font) : this(text) { Style.Font = font; }
		public RenderText(string text, AlignHorzEnum align) : this(text) { Style.TextAlignHorz = align; }
		public RenderText(string text, Font font, AlignHorzEnum align) : this(text, font) { Style.TextAlignHorz = align; }

		public string Text { get; set; }

		/// <summary>
		/// Height, X and Style.TextAlignVert are never read here. The block is always as tall as
		/// its wrapped lines plus padding, and the text sits at its top. The real C1Preview honours
		/// a set height and vertical alignment.
		/// </summary>
		internal override Block Layout(LayoutContext ctx, float x, float width, Font font)
		{
			font = Style.Font ?? font;
			if (Width != null) width = Width.ToPoints(width, ctx.Unit);
			var b = Block.Composite(this, x, width, ctx);
			float lineHeight = Measure.LineHeight(font);
			foreach (string line in Measure.Wrap(Text ?? "", font, b.InnerWidth))
				b.Add(Block.Leaf(lineHeight, new TextOp(line, font, new RectangleF(b.InnerX, 0, b.InnerWidth, lineHeight), Style.TextAlignHorz ?? AlignHorzEnum.Left)));
			return b;
		}
	}

	public class RenderImage : RenderObject
	{
		public RenderImage() { SplitVertBehavior = SplitBehaviorEnum.Never; }
		public RenderImage(Image image) : this() { Image = image; }

		public Image Image { get; set; }

		internal override Block Layout(LayoutContext ctx, float x, float width, Font font)
		{
			if (Image == null)
				return Block.Leaf(0);
			// an image without resolution counts as 96 dpi
			float w = Image.Width * 72f / (Image.HorizontalResolution > 0 ? Image.HorizontalResolution : 96);
			float h = Image.Height * 72f / (Image.VerticalResolution > 0 ? Image.VerticalResolution : 96);
			bool keep = Style.ImageAlign.KeepAspectRatio;
			if (Width != null && Height != null) { w = Width.ToPoints(width, ctx.Unit); h = Height.ToPoints(0, ctx.Unit); }
			else if (Height != null) { float nh = Height.ToPoints(0, ctx.Unit); if (keep) w = w * nh / h; h = nh; }
			else if (Width != null) { float nw = Width.ToPoints(width, ctx.Unit); if (keep) h = h * nw / w; w = nw; }
			if (w > width) { h = keep ? h * width / w : h; w = width; }
			float left;
			if (X != null) left = X.ToPoints(width, ctx.Unit, width, w);
			else if (Style.ImageAlign.AlignHorz == ImageAlignHorzEnum.Right) left = width - w;
			else if (Style.ImageAlign.AlignHorz == ImageAlignHorzEnum.Center) left = (width - w) / 2;
			else left = 0;
			var leaf = Block.Leaf(h, new ImageOp(Image, new RectangleF(x + left, 0, w, h)));
			leaf.Source = this;
			return leaf;
		}
	}

	/// <summary>Empty space of a given height, or a page break.</summary>
	public class RenderEmpty : RenderObject
	{
		readonly BreakEnum breakBefore;
		public RenderEmpty(BreakEnum breakBefore) { this.breakBefore = breakBefore; }
		public RenderEmpty(Unit height) { Height = height; }

		internal override Block Layout(LayoutContext ctx, float x, float width, Font font)
		{
			var b = Block.Leaf(Height != null ? Height.ToPoints(0, ctx.Unit) : 0);
			b.PageBreakBefore = breakBefore == BreakEnum.Page;
			return b;
		}
	}

	/// <summary>Table of contents: one line per entry with the page number of its target.</summary>
	public class RenderToc : RenderObject
	{
		readonly List<Tuple<string, RenderObject, int>> items = new List<Tuple<string, RenderObject, int>>();

		public void AddItem(string text, RenderObject target, int level)
		{
			items.Add(Tuple.Create(text, target, level));
		}

		internal IEnumerable<Tuple<string, RenderObject, int>> Items => items;

		internal override Block Layout(LayoutContext ctx, float x, float width, Font font)
		{
			font = Style.Font ?? font;
			var b = Block.Composite(this, x, width, ctx);
			float lineHeight = Measure.LineHeight(font);
			foreach (var item in items)
			{
				float indent = (item.Item3 - 1) * 12;
				string page = ctx.PageOf(item.Item2) is int p ? (p + 1).ToString(CultureInfo.InvariantCulture) : "";
				b.Add(Block.Leaf(lineHeight,
					new TextOp(item.Item1, font, new RectangleF(b.InnerX + indent, 0, b.InnerWidth - indent - 30, lineHeight), AlignHorzEnum.Left),
					new TextOp(page, font, new RectangleF(b.InnerX + b.InnerWidth - 30, 0, 30, lineHeight), AlignHorzEnum.Right)));
			}
			return b;
		}
	}

	public class Tag
	{
		public Tag(string name, object value) { Name = name; Value = value; }
		public string Name { get; }
		public object Value { get; set; }
	}

	public class TagCollection : IEnumerable<Tag>
	{
		readonly List<Tag> list = new List<Tag>();
		public void Add(Tag tag) { list.Add(tag); }
		public void Clear() { list.Clear(); }
		public Tag this[string name] => list.Find(t => t.Name == name);
		public IEnumerator<Tag> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	public class OutputRange
	{
		public static readonly OutputRange All = new OutputRange();
	}
}
