using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Generates the assistant picture for the fmcw adjustment page
    /// </summary>
    public class PictureGeneratorAdjFmcwAssistant:PictureGeneratorAdjFmcw
    {
        /// <summary>
        /// Only the picture type differs; all drawing is inherited.
        /// </summary>
        public PictureGeneratorAdjFmcwAssistant()
        {
            this.pictureType = "Assistant";
        }

    } //class PictureGeneratorAdjFmcwAssistant
}
