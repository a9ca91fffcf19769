/*
 * Holds display options and colours for the user interface and saves or loads them as XML with
 * XmlSerializer. Colour properties are hidden from the serializer, and each one is written instead
 * through a string twin property that turns it into text with SerializeColor and back with
 * DeserializeColor. A named colour is written as "NamedColor:name", and any other colour is
 * written as "ARGBColor:a:r:g:b". LoadFromFile falls back to a freshly built default instance on
 * any failure, so a missing or damaged file gives the constructor defaults.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Parameterless construction and public read-write properties are what XmlSerializer uses to
    /// rebuild an instance in LoadFromFile.
    /// </summary>
    [Serializable]
    public class ViewSettings
    {
        /// <summary>
        /// These member names are written as the prefix of every stored colour string and parsed
        /// back by name, so renaming them would make existing files unreadable.
        /// </summary>
        public enum ColorFormat
        {
            NamedColor,
            ARGBColor
        }
        private bool showAddInfo;
        private bool showIconsInTree;
        /// <summary>
        /// showEchoCurve and showTrend are excluded from XML, so after a load they always hold the
        /// constructor value false.
        /// </summary>
        private bool showEchoCurve;
        private bool showTrend;

        /// <summary>
        /// pictureAreaColor and progressBarColor are not set in the constructor and start as
        /// Color.Empty, which is not a named colour, so they save as "ARGBColor:0:0:0:0" and load
        /// back as transparent black rather than as Color.Empty.
        /// </summary>
        private Color treeColor;
        private Color editAreaColor;
        private Color pictureAreaColor;
        private Color addInfoAreaColor;
        private Color measValueBoxColor;
        private Color measValueBoxOfflineColor;
        private Color measValueBoxBorderColor;
        private Color progressBarColor;
        private Color measValueBarGraphColor;
        private Color linBackColorNeutral;
        private Color linBackColorStandard;
        private Color tableSelectionBackColor;
        private Color quickSetupProgressBarActiveColor;
        private Color quickSetupProgressBarDoneColor;

        /// <summary>
        /// XmlSerializer runs this constructor before it applies the stored elements, so any
        /// setting missing from a file keeps the default set here.
        /// </summary>
        public ViewSettings()
        {
            showAddInfo = true;
            showIconsInTree = true;
            showEchoCurve = false;
            showTrend = false;
            treeColor = System.Drawing.Color.White;
            // SystemColors.Control is a named colour, so it is stored as "NamedColor:Control" and
            // read back with Color.FromName as the same system colour.
            editAreaColor = System.Drawing.SystemColors.Control;
            addInfoAreaColor = System.Drawing.Color.White;
            // FromArgb colours are not named, so this one is stored as
            // "ARGBColor:255:236:233:216".
            measValueBoxBorderColor = Color.FromArgb(236, 233, 216);
            measValueBoxColor = Color.FromArgb(255, 255, 102);
            // Color.Green is named and is stored as "NamedColor:Green".
            measValueBarGraphColor = Color.Green;
            linBackColorNeutral = Color.FromArgb(241, 241, 241);
            linBackColorStandard = Color.FromArgb(255, 250, 210);
            tableSelectionBackColor = Color.FromArgb(255, 255, 192);
            measValueBoxOfflineColor = System.Drawing.SystemColors.Control;
            quickSetupProgressBarActiveColor = Color.FromArgb(255, 234, 0);
            quickSetupProgressBarDoneColor = Color.FromArgb(160, 220, 20);
        }

        /// <summary>
        /// Written as an attribute on the root element instead of as a child element.
        /// </summary>
        [XmlAttribute()]
        public bool ShowAddInfo
        {
            get { return showAddInfo; }
            set { showAddInfo = value; }
        }

        [XmlAttribute()]
        public bool ShowIconsInTree
        {
            get { return showIconsInTree; }
            set { showIconsInTree = value; }
        }

        /// <summary>
        /// Excluded from the saved XML, so this setting lasts only for the lifetime of the
        /// instance.
        /// </summary>
        [XmlIgnore()]
        public bool ShowEchoCurve
        {
            get { return showEchoCurve; }
            set { showEchoCurve = value; }
        }

        [XmlIgnore()]
        public bool ShowDtmTrend
        {
            get { return showTrend; }
            set { showTrend = value; }
        }

        /// <summary>
        /// Every Color property is hidden from the serializer, and its value is persisted through
        /// the matching Xml string property below.
        /// </summary>
        [XmlIgnore()]
        public System.Drawing.Color TreeColor
        {
            get { return treeColor; }
            set { treeColor = value; }
        }

        [XmlIgnore()]
        public System.Drawing.Color EditAreaColor
        {
            get { return editAreaColor; }
            set { editAreaColor = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color PictureAreaColor
        {
            get { return pictureAreaColor; }
            set { pictureAreaColor = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color AddInfoAreaColor
        {
            get { return addInfoAreaColor; }
            set { addInfoAreaColor = value; }
        }

        [XmlIgnore()]
        public System.Drawing.Color MeasValueBoxColor
        {
            get { return measValueBoxColor; }
            set { measValueBoxColor = value; }
        }

        [XmlIgnore()]
        public System.Drawing.Color MeasValueBoxOfflineColor
        {
            get { return measValueBoxOfflineColor; }
            set { measValueBoxOfflineColor = value; }
        }

        [XmlIgnore()]
        public System.Drawing.Color MeasValueBoxBorderColor
        {
            get { return measValueBoxBorderColor; }
            set { measValueBoxBorderColor = value; }
        }

        [XmlIgnore()]
        public System.Drawing.Color ProgressBarColor
        {
            get { return progressBarColor; }
            set { progressBarColor = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color MeasValueBarGraphColor
        {
            get { return measValueBarGraphColor; }
            set { measValueBarGraphColor = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color LinearisationBackgroundColorNeutral
        {
            get { return linBackColorNeutral; }
            set { linBackColorNeutral = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color LinearisationBackgroundColorStandard
        {
            get { return linBackColorStandard; }
            set { linBackColorStandard = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color TableSelectionBackColor
        {
            get { return tableSelectionBackColor; }
            set { tableSelectionBackColor = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color QuickSetupProgressBarActiveColor
        {
            get { return quickSetupProgressBarActiveColor; }
            set { quickSetupProgressBarActiveColor = value; }
        }
        [XmlIgnore()]
        public System.Drawing.Color QuickSetupProgressBarDoneColor
        {
            get { return quickSetupProgressBarDoneColor; }
            set { quickSetupProgressBarDoneColor = value; }
        }

        #region XML Serialize methods

        /// <summary>
        /// Each Xml twin uses the same element name as its Color property, serializes in the getter
        /// and parses in the setter; a malformed string makes the setter throw, which fails the
        /// whole load in LoadFromFile.
        /// </summary>
        [XmlElement("TreeColor")]
        public string XmlTreeColor
        {
            get
            {
                return this.SerializeColor(this.TreeColor);
            }
            set
            {
                this.TreeColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("EditAreaColor")]
        public string XmlEditAreaColor
        {
            get
            {
                return this.SerializeColor(this.EditAreaColor);
            }
            set
            {
                this.EditAreaColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("PictureAreaColor")]
        public string XmlPictureAreaColor
        {
            get
            {
                return this.SerializeColor(this.PictureAreaColor);
            }
            set
            {
                this.PictureAreaColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("AddInfoAreaColor")]
        public string XmlAddInfoAreaColor
        {
            get
            {
                return this.SerializeColor(this.AddInfoAreaColor);
            }
            set
            {
                this.AddInfoAreaColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("MeasValueBoxColor")]
        public string XmlMeasValueBoxColor
        {
            get
            {
                return this.SerializeColor(this.MeasValueBoxColor);
            }
            set
            {
                this.MeasValueBoxColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("MeasValueBoxOfflineColor")]
        public string XmlMeasValueBoxOfflineColor
        {
            get
            {
                return this.SerializeColor(this.MeasValueBoxOfflineColor);
            }
            set
            {
                this.MeasValueBoxOfflineColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("MeasValueBoxBorderColor")]
        public string XmlMeasValueBoxBorderColor
        {
            get
            {
                return this.SerializeColor(this.MeasValueBoxBorderColor);
            }
            set
            {
                this.MeasValueBoxBorderColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("ProgressBarColor")]
        public string XmlProgressBarColor
        {
            get
            {
                return this.SerializeColor(this.ProgressBarColor);
            }
            set
            {
                this.ProgressBarColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("MeasValueBarGraphColor")]
        public string XmlMeasValueBarGraphColor
        {
            get
            {
                return this.SerializeColor(this.MeasValueBarGraphColor);
            }
            set
            {
                this.MeasValueBarGraphColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("LinearisationBackgroundColorNeutral")]
        public string XmlLinearisationBackgroundColorNeutral
        {
            get
            {
                return this.SerializeColor(this.LinearisationBackgroundColorNeutral);
            }
            set
            {
                this.LinearisationBackgroundColorNeutral = this.DeserializeColor(value);
            }
        }

        [XmlElement("LinearisationBackgroundColorStandard")]
        public string XmlLinearisationBackgroundColorStandard
        {
            get
            {
                return this.SerializeColor(this.LinearisationBackgroundColorStandard);
            }
            set
            {
                this.LinearisationBackgroundColorStandard = this.DeserializeColor(value);
            }
        }

        [XmlElement("TableSelectionBackColor")]
        public string XmlTableSelectionBackColor
        {
            get
            {
                return this.SerializeColor(this.TableSelectionBackColor);
            }
            set
            {
                this.TableSelectionBackColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("QuickSetupProgressBarActiveColor")]
        public string XmlQuickSetupProgressBarActiveColor
        {
            get
            {
                return this.SerializeColor(this.QuickSetupProgressBarActiveColor);
            }
            set
            {
                this.QuickSetupProgressBarActiveColor = this.DeserializeColor(value);
            }
        }

        [XmlElement("QuickSetupProgressBarDoneColor")]
        public string XmlQuickSetupProgressBarDoneColor
        {
            get
            {
                return this.SerializeColor(this.QuickSetupProgressBarDoneColor);
            }
            set
            {
                this.QuickSetupProgressBarDoneColor = this.DeserializeColor(value);
            }
        }
        #endregion

        #region static load and save methods
        /// <summary>
        /// Any failure, such as a missing file, bad XML or an unparsable colour string, is logged
        /// and produces a new default instance, so callers never receive null.
        /// </summary>
        public static ViewSettings LoadFromFile(string path)
        {
            try
            {
                System.IO.TextReader textReader = new System.IO.StreamReader(path);
                XmlSerializer deserializer = new XmlSerializer(typeof(ViewSettings));
                ViewSettings viewSettings = (ViewSettings)deserializer.Deserialize(textReader);
                textReader.Close();
                return viewSettings;

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Log(0, "err", " error" + ex.Message + ex.StackTrace);
                return new ViewSettings();
            }
        }

        /// <summary>
        /// Replaces the file at path with the current settings; write failures are swallowed
        /// without any sign to the caller.
        /// </summary>
        public void SaveSettings(string path)
        {
            // The serializer is created outside the try, so an exception from building it reaches
            // the caller instead of being swallowed.
            XmlSerializer serializer = new XmlSerializer(typeof(ViewSettings));
            try
            {
                System.IO.TextWriter writer = new System.IO.StreamWriter(path);
                serializer.Serialize(writer, this);
                writer.Close();
            }
            catch
            {
                return;
            }
        }
        #endregion

        #region Color de/serialization
        /// <summary>
        /// For example, Color.Green gives "NamedColor:Green", and Color.FromArgb(255, 255, 102)
        /// gives "ARGBColor:255:255:255:102" because its alpha is 255.
        /// </summary>
        public string SerializeColor(System.Drawing.Color color)
        {
            if (color.IsNamedColor)
                return String.Format("{0}:{1}", ColorFormat.NamedColor, color.Name);
            else
                return String.Format("{0}:{1}:{2}:{3}:{4}", ColorFormat.ARGBColor, color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// The text is split on ':', and the prefix is parsed by enum name ignoring case; an
        /// unknown prefix, too few parts, or a component outside 0 to 255 throws.
        /// </summary>
        public System.Drawing.Color DeserializeColor(string color)
        {
            string[] colorParts = color.Split(':');
            // Enum.Parse also accepts numeric text, so a prefix of "1" selects ARGBColor, and a
            // number matching no member falls through to the default case and returns Color.Empty.
            switch ((ColorFormat)Enum.Parse(typeof(ColorFormat), colorParts[0], true))
            {
                case ColorFormat.NamedColor:
                    return System.Drawing.Color.FromName(colorParts[1]);
                case ColorFormat.ARGBColor:
                    byte a = byte.Parse(colorParts[1]);
                    byte r = byte.Parse(colorParts[2]);
                    byte g = byte.Parse(colorParts[3]);
                    byte b = byte.Parse(colorParts[4]);
                    return System.Drawing.Color.FromArgb(a, r, g, b);
                default:
                    return Color.Empty;
            }
        }
        #endregion
    }
}
