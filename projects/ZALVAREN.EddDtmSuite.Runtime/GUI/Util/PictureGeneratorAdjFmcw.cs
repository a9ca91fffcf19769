/*
 * Builds the adjustment-page picture by scaling one of two page images onto a blank bitmap of the
 * standard size, then drawing the label texts over it when label positions are available. The
 * protected pictureType field picks the image: "Assistant" selects the assistant variant, and any
 * other value selects the plain one. Subclasses change only that field in their constructor.
 * Labels are drawn only when loadPicInfo reports every position found. The label whose ID equals
 * the selected item gets a highlight box behind its text.
 */
using System;
using System.IO;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Generates the picture for the fmcw adjustment page
    /// </summary>
    public class PictureGeneratorAdjFmcw : PictureGenerator
    {
        /// <summary>
        /// Compared with the literal "Assistant" in getPicture; any other value, including the
        /// "Level" default set below, selects the plain image.
        /// </summary>
        protected string pictureType;

        public PictureGeneratorAdjFmcw()
        {
            this.pictureType = "Level";

        }

        protected override Bitmap getPicture(string selectedItem)
        {

            Bitmap bm;
            Graphics g;
            String fn;
            Image i;
            Point[] p = new Point[4];


            bm = new Bitmap(standardPictureWidth, standardPictureHeight);
            g = Graphics.FromImage(bm);

            // This default is kept when instData is null; the non-null branch only swaps in the
            // assistant image.
            fn = "pages\\PgPS_ADJ_1x169.png";

            if (this.instData != null)
            {
                 if (this.pictureType == "Assistant")
                {
                    fn = "pages\\PgPS_ADJ_1x169_Assi.png";
                }
                 else
                 {
                     fn = "pages\\PgPS_ADJ_1x169.png";
                 }
            }

            // Records the bare file name, without the pages folder.
            pictureFilename = Path.GetFileName(fn);

            i = PictureGenerator.LoadPictureFile(pictPath, fn);

            g.DrawImage(i, 0, 0, standardPictureWidth, standardPictureHeight);


            // try to find the text and element positions for the picture file
            picInfoFound = loadPicInfo(fn);




            if (picInfoFound == PictureGenerator.PictureInfoLoadState.AllFound)
            {
                SolidBrush black;

                black = new SolidBrush(Color.Black);

                int py;
                SizeF sf;
                Font f;
                int baseFontSize;
                // draw the texts in the picture

                foreach (PictureLabelInfo pli in picInfos.Items)
                {
                    py = 0;
                    // The font size falls as the resolution rises, and the int cast truncates: at
                    // 96 dpi it is (int)(900/96) = 9 points, at 120 dpi 7 points.
                    baseFontSize = (int)(900.0f / bm.HorizontalResolution);
                    f = new Font("Arial", baseFontSize);
                    sf = g.MeasureString(pli.Text, f);

                    switch (pli.TextAlign)
                    {
                        case PictureLabelInfo.LabelAlignment.TopCenter:
                            // py holds the horizontal start of the text, not a vertical one: a
                            // centred label starts half its measured width left of pli.Left, so
                            // Left 200 and width 60 give 170.
                            py = pli.Left - (int)sf.Width / 2;
                            break;
                        case PictureLabelInfo.LabelAlignment.TopRight:
                            py = pli.Left - (int)sf.Width;
                            break;
                        default: case PictureLabelInfo.LabelAlignment.TopLeft:
                            py = pli.Left;
                            break;
                    }

                    // An empty selectedItem never highlights, even for a label whose ID is empty.
                    if (pli.ID == selectedItem && (selectedItem != ""))
                        g.FillRectangle(new SolidBrush(colSelect), py, pli.Top,
                                        sf.Width, sf.Height);
                    g.DrawString(pli.Text, f, black,
                                 py, pli.Top);
                }

            }

            return bm;
        }



        /// <summary>
        /// True only after the last getPicture found all label positions, because the texts are
        /// drawn from the label info rather than being part of the image.
        /// </summary>
        public override bool IsLanguageDependant
        {
            get
            {
                return ((this.picInfoFound == PictureInfoLoadState.AllFound));
            }
        }

        public override string PictureFile
        {
            get
            {
                return "PgPS_ADJ_*";
            }
        }

    } //class PictureGeneratorAdjFmcw
}
