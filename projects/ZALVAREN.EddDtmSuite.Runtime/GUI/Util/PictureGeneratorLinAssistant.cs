using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Generates linearisation pictures for the assistant.
    /// </summary>
    public class PictureGeneratorLinAssistant : PictureGeneratorLin
    {
        public PictureGeneratorLinAssistant()
        {
            // Makes the P3 Pres case use the "_OhneDiagramm" picture variant.
            pictureType = "Assistant";
        }
    }
}
