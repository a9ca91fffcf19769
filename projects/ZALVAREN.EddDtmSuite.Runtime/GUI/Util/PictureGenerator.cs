/*
 * Builds the pictures shown in the GUI. A factory maps a generator id to a subclass, and
 * Initialize supplies the picture folder, variables, dictionary and context. Setting PictureName
 * loads a companion XML of text labels and translates their ids through the dictionary. GetPicture
 * then loads the bitmap from the folder and draws each label onto it, highlighting the one whose
 * ID matches the selected item. Initialize must run before PictureName is set, because the load
 * combines pictPath with the name and needs the dictionary for labels that have a TextId.
 * Subclasses override getPicture, loadPicInfo or updatePicInfo to choose or build pictures from
 * device state, and a picture file that cannot be loaded ends in a small blank bitmap instead of
 * an exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class PictureGenerator
    {
        /// <summary>
        /// Device variables for subclasses; the one- and two-argument Initialize overloads set this
        /// to null.
        /// </summary>
        protected InstanceVariables instData;
        /// <summary>
        /// Folder that picture names and label XML names are combined with; backslashes in the
        /// combined path are turned into the platform separator.
        /// </summary>
        protected string pictPath;
        /// <summary>
        /// Fill color drawn behind the selected label; only the full Initialize overload sets it.
        /// </summary>
        protected Color colSelect;
		/// <summary>
		/// Canvas size in pixels that subclasses draw their page pictures into, scaling the loaded
		/// image to fit.
		/// </summary>
		protected int standardPictureWidth=450;
		protected int standardPictureHeight=190;
        protected int blockNo;
        protected TextProvider dictionary;
        protected DtmContext context;
        /// <summary>
        /// Relative picture name under pictPath; assigning it through PictureName also reloads the
        /// labels.
        /// </summary>
        protected string pictureName;
        /// <summary>
        /// Name returned by GetPictureFilename; the base class never assigns it, so it stays empty
        /// unless a subclass sets it.
        /// </summary>
        protected string pictureFilename;
        /// <summary>
        /// Labels read from the XML; becomes null when an existing XML fails to parse.
        /// </summary>
        protected PictureLabelInfos picInfos;
        /// <summary>
        /// Holds one of the PictureInfoLoadState values; labels are drawn only when it equals
        /// AllFound (2).
        /// </summary>
        protected int picInfoFound;

        /// <summary>
        /// Values of picInfoFound.
        /// </summary>
        public static class PictureInfoLoadState
        {
            public const int NotLoaded = 0;
            public const int NotFound = 1;
            public const int AllFound = 2;
        }

        /// <summary>
        /// Starts in NotLoaded with an empty label list, so GetPicInfo returns a non-null object
        /// before any load.
        /// </summary>
        public PictureGenerator()
        {
            picInfoFound = 0;
            picInfos = new PictureLabelInfos();
            pictureName = "";
            pictureFilename = "";
        }

        public string PictureName
        {
            get { return pictureName; }
            // Loading runs on every assignment, so pictPath and the dictionary must already be set
            // through Initialize.
            set { 
                    pictureName=value;
                    picInfoFound=loadPicInfo(pictureName);
            }
        }


        /// <summary>
        /// Full setup for pictures that depend on device variables; it always returns true and
        /// takes the selection highlight color from the view settings.
        /// </summary>
        public bool Initialize( string dtmPicturePath, ViewSettings viewSettings, InstanceVariables inputData, int blockNo, TextProvider dictionary, DtmContext context )
		{
            this.pictPath = dtmPicturePath;
            this.colSelect = viewSettings.MeasValueBoxColor;
            this.instData = inputData;
            this.blockNo = blockNo;
            this.dictionary = dictionary;
            this.context = context;
			return true;
		}

        /// <summary>
        /// Picture-only setup; dictionary, context and colSelect keep whatever values they already
        /// had.
        /// </summary>
        public bool Initialize(string dtmPicturePath)
        {
            this.pictPath = dtmPicturePath;
            this.instData = null;
            this.blockNo = 0;
            return true;
        }

        /// <summary>
        /// Same as the one-argument overload, but also sets the dictionary so label TextIds can be
        /// translated.
        /// </summary>
        public bool Initialize(string dtmPicturePath, TextProvider dictionary)
        {
            this.dictionary = dictionary;
            this.pictPath = dtmPicturePath;
            this.instData = null;
            this.blockNo = 0;
            return true;
        }

        /// <summary>
        /// True only after label XML was found and parsed (state AllFound).
        /// </summary>
        public virtual bool IsLanguageDependant//returns true when picture generator supports the PictureInfo Xml
        {
            get { return picInfoFound == 2; }
        }

        /// <summary>
        /// The base class returns an empty string; subclasses may override it to report a file.
        /// </summary>
        public virtual String PictureFile
        {
            get { return ""; }
        }
        /// <summary>
        /// Loads pictureName from pictPath and then draws the labels on it. If the file is missing
        /// or unreadable, the error goes to an attached debugger and a blank 10x10 bitmap is
        /// returned without labels.
        /// </summary>
        protected virtual System.Drawing.Bitmap getPicture(string selectedItem)
        {
            string pictureFile = Path.Combine(pictPath, pictureName).Replace('\\', Path.DirectorySeparatorChar);
            Bitmap backPic;
            try {
                backPic = new Bitmap (pictureFile);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Log (0,"err",pictureFile+" error"+e.Message+e.StackTrace);
                return new Bitmap(10,10);
            }
            drawPicInfo(backPic,selectedItem);
			return backPic;
        }

        /// <summary>
        /// An empty selection means no label is highlighted.
        /// </summary>
        public Bitmap GetPicture()
        {
            return getPicture("");
        }

        public Bitmap GetPicture(string selectedItem)
        {
            return getPicture(selectedItem);
        }

        public string GetPictureFilename()
        {
            return pictureFilename;
        }

        #region getPictureGenerator
        /// <summary>
        /// Maps a configuration id to a generator by exact, case-sensitive match. Two ids map to
        /// PictureGeneratorStrom, and any unknown id, including null, yields
        /// PictureGeneratorStandard.
        /// </summary>
        public static PictureGenerator GetPictureGenerator(string pictureGeneratorId)
		{
            switch (pictureGeneratorId)
            {
                case "Linearisierung"					:	return new PictureGeneratorLin();
                case "LinearisierungFlex80"				:   return new PictureGeneratorLinFlex80();
                case "LinearisierungFmcw"               :   return new PictureGeneratorLinFmcw();
                case "LinearisierungBar80"              :   return new PictureGeneratorLinBar80();
                case "LinearisierungFlex80TablePage"    :   return new PictureGeneratorLinFlex80TablePage();
                case "LinearisierungBar80TablePage"     :   return new PictureGeneratorLinBar80TablePage();
                case "LinearisierungFmcwTablePage"      :   return new PictureGeneratorLinFmcwTablePage();
                case "LinearisierungAssistant"			:	return new PictureGeneratorLinAssistant();
                case "Sensorlinearisierung"				:	return new PictureGeneratorSensLin();
                case "StromAusgang"						:	return new PictureGeneratorStrom();
                case "PictureGeneratorStrom"            :   return new PictureGeneratorStrom();
                case "PictureGeneratorStromPulsP3"      :   return new PictureGeneratorStromPulsP3();
                case "PictureGeneratorStromFlexP3"      :   return new PictureGeneratorStromFlexP3();
                case "PictureGeneratorStromAusgang2FlexP3"      :   return new PictureGeneratorStromAusgang2FlexP3();
                case "PictureGeneratorStromBarP3"       :   return new PictureGeneratorStromBarP3();
                case "PictureGeneratorStromAusgang2BarP3"    :   return new PictureGeneratorStromAusgang2BarP3();
                case "PictureGeneratorStromFmcw"       :   return new PictureGeneratorStromFmcw();
                case "PictureGeneratorStromAusgang2Fmcw"    :   return new PictureGeneratorStromAusgang2Fmcw();
                case "PictureGeneratorAdjFlexP3Assistant"   :   return new PictureGeneratorAdjFlexP3Assistant();
                case "PictureGeneratorAdjFlexP3Level"       :   return new PictureGeneratorAdjFlexP3Level();
                case "PictureGeneratorAdjFlexP3Interface"   :   return new PictureGeneratorAdjFlexP3Interface();
                case "PictureGeneratorProbeLenFlexP3"       :   return new PictureGeneratorProbeLenFlexP3();
                case "PictureGeneratorDielectricCalcFlexP3"       :   return new PictureGeneratorDielectricCalcFlexP3();
                case "PictureGeneratorSchleichmengeDIF":    return new PictureGeneratorSchleichmengeDIF();
                case "PictureGeneratorLowFlowSupBar80"       :   return new PictureGeneratorLowFlowSupBar80();
                case "PictureGeneratorRelais"       :   return new PictureGeneratorRelais();
                case "PictureGeneratorRelaisOptions"       :   return new PictureGeneratorRelaisOptions();
                case "PictureGeneratorApplicPlicsAssistant" : return new PictureGeneratorApplicPlicsAssistant();
                case "PictureGeneratorApplicPlics": return new PictureGeneratorApplicPlics();
                case "PictureGeneratorMetApplication" : return new PictureGeneratorMetApplication();
                case "PictureGeneratorMetSensorSel" : return new PictureGeneratorMetSensorSel();
                case "PictureGeneratorBaseSettings" : return new PictureGeneratorBaseSettings();
                case "PictureGeneratorAdjustmentPressureSensor": return new PictureGeneratorAdjustmentPressureSensor();
                case "PictureGeneratorTotalizerComplete" : return new PictureGeneratorTotalizerComplete();
                case "PictureGeneratorTotalizerPart": return new PictureGeneratorTotalizerPart();
                case "PictureGeneratorTotalizer1Bar80": return new PictureGeneratorTotalizer1Bar80();
                case "PictureGeneratorTotalizer2Bar80": return new PictureGeneratorTotalizer2Bar80();
                case "PictureGeneratorAdjustmentMet": return new PictureGeneratorAdjustmentMet();
                case "PictureGeneratorPbAddValue": return new PictureGeneratorPbAddValue();
                case "PictureGeneratorProTracLin": return new PictureGeneratorProTracLin();
                case "PictureGeneratorOutputXRay": return new PictureGeneratorOutputXRay();
                case "PictureGeneratorProTracAdj": return new PictureGeneratorProTracAdj();
                case "PictureGeneratorProTracApplication": return new PictureGeneratorProTracApplication();
                case "PictureGeneratorProTracBackgroundR": return new PictureGeneratorProTracBackgroundR();
                case "PictureGeneratorProTracNullRate": return new PictureGeneratorProTracNullRate();
                case "PictureGeneratorProTracSensorSelection": return new PictureGeneratorProTracSensorSelection();
                case "PictureGeneratorRelaisProTrac": return new PictureGeneratorRelaisProTrac();
                case "PictureGeneratorMetSetup": return new PictureGeneratorMetSetup();
                case "PictureGeneratorProTracTempComp": return new PictureGeneratorProTracTempComp();
                case "PictureGeneratorProTracAdjPoint": return new PictureGeneratorProTracAdjPoint();
                case "PictureGeneratorChangeAddress": return new PictureGeneratorChangeAddress();
                case "PictureGeneratorOutputsMetScan": return new PictureGeneratorOutputsMetScan();
                case "PictureGeneratorLockUnlock": return new PictureGeneratorLockUnlock();
                case "PictureGeneratorProTracStandardization": return new PictureGeneratorProTracStandardization();
                case "PictureGeneratorProTracAutoStandardization": return new PictureGeneratorProTracAutoStandardization();
                case "PictureGeneratorApplicBar80": return new PictureGeneratorApplicBar80();
                case "PictureGeneratorApplicBar80Assistant": return new PictureGeneratorApplicBar80Assistant();
                case "PictureGeneratorAdjBar80": return new PictureGeneratorAdjBar80();
                case "PictureGeneratorAdjBar80Assistant": return new PictureGeneratorAdjBar80Assistant();
                case "PictureGeneratorOffsetBar80": return new PictureGeneratorOffsetBar80();
                case "PictureGeneratorApplicFmcw": return new PictureGeneratorApplicFmcw();
                case "PictureGeneratorApplicFmcwAssistant": return new PictureGeneratorApplicFmcwAssistant();
                case "PictureGeneratorAdjFmcwAssistant": return new PictureGeneratorAdjFmcwAssistant();
                case "PictureGeneratorAdjFmcw": return new PictureGeneratorAdjFmcw();
                case "PictureGeneratorDisplayDis80": return new PictureGeneratorDisplayDis80();
                case "PictureGeneratorDisplayP3": return new PictureGeneratorDisplayP3();
            }
        return new PictureGeneratorStandard();
        }
        #endregion

        /// <summary>
        /// Loads a bitmap after converting backslashes to the platform separator. Any failure,
        /// including a null name, returns a blank 1x1 bitmap, so callers always get something they
        /// can draw.
        /// </summary>
        public static Bitmap LoadPictureFile(String picFile)
        {
            Bitmap backPic;
            try
            {
                backPic = new Bitmap(picFile.Replace('\\', Path.DirectorySeparatorChar));
            }
            catch
            {
                backPic = new Bitmap(1,1);
            }
            return backPic;
        }

        /// <summary>
        /// Joins folder and file name before loading, e.g. pictPath plus "pages\\x.png".
        /// </summary>
        public static Bitmap LoadPictureFile(String picPath, String picFile)
        {
            return LoadPictureFile(Path.Combine(picPath, picFile));
        }

        //Picture Info
        public PictureLabelInfos GetPicInfo()
        {
            return picInfos;
        }

        /// <summary>
        /// Looks for an XML file beside the picture with the same name and the extension .xml; for
        /// example "pages\\a.png" becomes "pages\\a.xml" under pictPath. Returns 2 (AllFound) after
        /// a successful parse and 1 (NotFound) when the file is absent or cannot be parsed.
        /// </summary>
        protected virtual int loadPicInfo(string picname)
        {
            string xmlFile = Path.ChangeExtension(Path.Combine(pictPath,picname),".xml").Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(xmlFile) == true)
            {
                // picInfos is overwritten before the null check, so after a failed parse
                // GetPicInfo returns null.
                picInfos = ReadFromXml(xmlFile);
                if (picInfos != null)
                {
                    foreach (PictureLabelInfo item in picInfos.Items)
                    {
                        // Labels without a TextId keep the Text given in the XML; the others get
                        // the dictionary's text for their id.
                        if (item.TextId!="")
                        item.Text=dictionary.Text(item.TextId);
                    }
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Deserializes the label list; any exception during parsing returns null.
        /// </summary>
        protected PictureLabelInfos ReadFromXml(string path)
        {
            TextReader textReader = new StreamReader(path);
            XmlSerializer serializer = new XmlSerializer(typeof(PictureLabelInfos));
            try 
            { 
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are skipped and no resolver is set, so the parser fetches no external
                // entities or schemas.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                PictureLabelInfos obj = (PictureLabelInfos)serializer.Deserialize(XmlReader.Create(textReader, settings));
                textReader.Close();
                return obj;
            }
            catch {return null;}
        }

        /// <summary>
        /// Hook that runs just before labels are drawn, so subclasses can change label texts or
        /// positions from current values; it does nothing here.
        /// </summary>
        protected virtual void updatePicInfo()
        {
        }
        /// <summary>
        /// Draws the labels only when the state is AllFound; otherwise the picture is left as
        /// loaded.
        /// </summary>
        protected void drawPicInfo(Bitmap backPic, string selectedItem)
        {
            if (picInfoFound==2)
            {
                updatePicInfo();
                Graphics backGround = Graphics.FromImage(backPic);
                SolidBrush brush = new SolidBrush(Color.Black);
                SizeF sizeF;
                Font font;
                int x,fontsize;
                foreach (PictureLabelInfo item in picInfos.Items)
                {
                    x = 0;
                    // Font size in points falls as the image DPI rises: at 96 dpi, 900/96 = 9.375
                    // truncates to 9, and at 72 dpi it gives 12.
                    fontsize=(int)(900/backPic.HorizontalResolution);
                    font = new Font("Arial",fontsize,FontStyle.Regular);
                    sizeF = backGround.MeasureString(item.Text,font);
                    // Left is the label's anchor. TopCenter centers the text on it and TopRight
                    // ends the text there; e.g. Left 200 with a 60-pixel-wide text gives x 170
                    // centered and 140 right-aligned. Other alignments start at Left.
                    switch (item.TextAlign)
                    {
                        case PictureLabelInfo.LabelAlignment.TopCenter: x = item.Left-(int)sizeF.Width/2;break;
                        case PictureLabelInfo.LabelAlignment.TopRight: x = item.Left-(int)sizeF.Width;break;
                        default: x = item.Left;break;
                    }
                    
                    // Only a non-empty selection equal to the label ID gets a filled rectangle of
                    // the measured text size behind it.
                    if ((item.ID==selectedItem)&&(selectedItem!=""))
                    backGround.FillRectangle(new SolidBrush(colSelect),x,item.Top,sizeF.Width,sizeF.Height);
					
                    backGround.DrawString(item.Text, font, brush, x,item.Top);
                }
            }
        }
    }//PictureGenerator
}//ZALVAREN.EddDtmSuite.Runtime.GUI.Util

//ENDOFFILE
