using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Generates the assistant picture for the pressure application page
    /// </summary>
    public class PictureGeneratorApplicBar80Assistant:PictureGeneratorApplicBar80
    {
        public PictureGeneratorApplicBar80Assistant()
        {
            // Only the picture type differs; it switches the zero application picture in the base
            // class.
            this.pictureType = "Assistant";
        }

    } //class PictureGeneratorApplicBar80Assistant
}
