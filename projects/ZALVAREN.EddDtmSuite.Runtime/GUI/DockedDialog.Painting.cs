/*
 * Paints the docked tab: the optional bitmap is centred horizontally at the top, and the caption
 * is drawn in vertical text direction in the space below it. The paint handler only reads pict,
 * text and textRenderingHint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Fields and painting of the docked tab: the icon at the top, the caption below it
    /// written vertically (top to bottom).
    /// </summary>
    public partial class DockedDialog
    {
        private IContainer components;
        private Bitmap pict;
        private TextRenderingHint textRenderingHint;
        private string text = string.Empty;

        private void DockedDialog_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int top = 2;
            if (pict != null)
            {
                // Horizontal centring: a 16 px wide image on a 24 px wide tab is drawn at x = 4.
                g.DrawImage(pict, (Width - pict.Width) / 2, top, pict.Width, pict.Height);
                // The text starts 4 px below the image; without an image it starts at y = 2.
                top += pict.Height + 4;
            }
            // With an empty caption only the image is painted.
            if (string.IsNullOrEmpty(text))
                return;

            g.TextRenderingHint = textRenderingHint;
            using (Brush brush = new SolidBrush(ForeColor))
            using (StringFormat format = new StringFormat(StringFormatFlags.DirectionVertical))
            {
                RectangleF rect = new RectangleF(0, top, Width, Height - top);
                g.DrawString(text, Font, brush, rect, format);
            }
        }
    }
}
