/*
 * Picks one of three totalizer images by the integer value of a single instance variable and
 * returns it loaded from the pages folder. The variable name is kept in the protected field
 * parameter, and each subclass only sets that field in its constructor, so one getPicture serves
 * every counter. Values 0, 1 and 2 select the absolute, positive/negative and positive-only
 * images; any other value, or a missing instData, falls back to leer.bmp.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Bildgenerierung für die Totalizer im JALDETO-Projekt
    /// </summary>
    public class PictureGeneratorTotalizer : PictureGenerator
    {
        /// <summary>
        /// Name of the variable that getPicture reads; it is set by the constructors before any
        /// call.
        /// </summary>
        protected string parameter;

        public PictureGeneratorTotalizer()
        {
            parameter = "CountDirectionComplete";
        }

        protected override System.Drawing.Bitmap getPicture(string selectedItem)
        {
            // Local that hides the inherited pictureFilename field; the default stays when
            // instData is null or the value is outside 0 to 2.
            string pictureFilename = "leer.bmp";

            if (instData != null)
            {
                switch (instData.GetVariable(parameter).ValueInt)
                {
                    case 0:
                        pictureFilename = "PgBR_Totalize_Absolute_8xxxx.png";
                        break;
                    case 1:
                        pictureFilename = "PgBR_Totalize_PosNeg_8xxxx.png";
                        break;
                    case 2:
                        pictureFilename = "PgBR_Totalize_Pos_8xxxx.png";
                        break;
                }
            }
            // The this. prefix is needed to reach the field, because the local of the same name
            // hides it.
            this.pictureFilename = pictureFilename;

            return LoadPictureFile(pictPath, "pages\\" + pictureFilename);
        }

        /// <summary>
        /// Name des zugehörigen Bildes
        /// </summary>
        public override string PictureFile
        {
            get
            {
                return "PgXX_Totalize_*";
            }
        }
    }

    /// <summary>
    /// Bildgenerierung für den Totalizer "Complete" im JALDETO-Projekt
    /// </summary>
    public class PictureGeneratorTotalizerComplete : PictureGeneratorTotalizer
    {

        /// <summary>
        /// Runs after the base constructor, so its assignment takes effect; here it repeats the
        /// name the base already set.
        /// </summary>
        public PictureGeneratorTotalizerComplete()
        {
            parameter = "CountDirectionComplete";
        }
    }

    /// <summary>
    /// Bildgenerierung für den Totalizer "Part" im JALDETO-Projekt
    /// </summary>
    public class PictureGeneratorTotalizerPart : PictureGeneratorTotalizer
    {
        public PictureGeneratorTotalizerPart()
        {
            // Overrides the base default so the partial counter's direction variable is read
            // instead.
            parameter = "CountDirectionPart";
        }
    }

    /// <summary>
    /// Bildgenerierung für den Totalizer1 im BR80-Projekt
    /// </summary>
    public class PictureGeneratorTotalizer1Bar80 : PictureGeneratorTotalizer
    {
        public PictureGeneratorTotalizer1Bar80()
        {
            parameter = "ConfigTotalizer1_CountMode";
        }
    }

    /// <summary>
    /// Bildgenerierung für den Totalizer2 im BR80-Projekt
    /// </summary>
    public class PictureGeneratorTotalizer2Bar80 : PictureGeneratorTotalizer
    {
        public PictureGeneratorTotalizer2Bar80()
        {
            parameter = "ConfigTotalizer2_CountMode";
        }
    }
}
