using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
    public partial class specialPagePict
    {
        /// <summary>
        /// Builds the picture area of the page: the page's picture generator (the standard one when
        /// none is named) draws Bitmaps\Pages\PictureId; the area is hidden when the page has none.
        /// </summary>
        protected void initPicture(Page page)
        {
            pictGen = null;
            panelPict.Visible = showPictureArea && page != null;
            if (!panelPict.Visible)
                return;
            pictGen = PictureGenerator.GetPictureGenerator(page.PictureGenerator);
            pictGen.Initialize(context.DtmPath + "\\Bitmaps\\", viewSettings, devData, blockNo, dictionary, context);
            if (page.PictureId != "")
                pictGen.PictureName = "Pages\\" + page.PictureId;
            showPicture();
        }
    }
}
