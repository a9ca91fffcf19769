/*
 * Uses the same picture selection as PictureGeneratorAdjBar80, but with pictureType set to
 * "Assistant" its GetPicture draws no labels; GetPictureEx with withLabels true still draws them.
 */
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class PictureGeneratorAdjBar80Assistant : PictureGeneratorAdjBar80
    {
        public PictureGeneratorAdjBar80Assistant()
        {
            pictureType="Assistant";
        }
    }//PictureGeneratorAdjBar80Assistant
}
//ENDOFFILE
