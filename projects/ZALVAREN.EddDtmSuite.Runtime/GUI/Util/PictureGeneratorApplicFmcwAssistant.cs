using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Generates the picture for the assistant applic topologie FMCW
    /// </summary>
    public class PictureGeneratorApplicFmcwAssistant:PictureGeneratorApplicFmcw
    {


        /// <summary>
        /// The assistant variant gets its own demonstration picture and never shows the lock
        /// notice.
        /// </summary>
        public PictureGeneratorApplicFmcwAssistant()
        {
            this.pictureType = "Assistant";
        }




    } //class PictureGeneratorApplicFmcwAssistant
}
