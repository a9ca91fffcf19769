/*
 * Holds the settings for one DTM function as a plain, mutable record. A caller builds it with the
 * parameterless constructor and then fills in fields through the property setters. The fields are
 * the function identifier, the ProgId and ClassId strings, the name and label texts, and the
 * visible, enabled, printable and resizable flags. No property checks, converts or links its value
 * to another, so the object stays valid only as far as the caller sets it up.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;

    #region DtmFunction
    /// <summary>
    /// Summary description for DtmFunction.
    /// </summary>
    public class DtmFunction
    {
        #region private Properties
        private DtmFunctions.FunctionID id;
        private string                  progId;
        private string                  classId;
        private bool                    visible;
        private bool                    enabled;
        private string                  name;
        private string                  label;
        private string                  labelId;
        private bool                    printable;
        private bool                    resizable;
        #endregion



        /// <summary>
        /// Each string starts empty rather than null, so a reader can use it before any setter
        /// runs. Id starts as FunctionID.none. Of the four flags, only Enabled starts true.
        /// </summary>
        public DtmFunction()
        {
            visible      = false;
            progId       = "";
            classId      = "";
            label        = "";
            labelId      = "";
            name         = "";
            id           = DtmFunctions.FunctionID.none;
            resizable    = false;
            printable    = false;
            enabled      = true;
            
        }

        #region Public Accessors
        /// <summary>
        /// name of the function (button tool tip)
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// LabelId is kept apart from Label, and neither setter changes the other.
        /// </summary>
        public string LabelId
        {
            get { return labelId; }
            set { labelId = value; }
        }

        /// <summary>
        /// Is this function printable
        /// </summary>
        public bool Printable
        {
            get { return printable; }
            set { printable = value; }
        }

        /// <summary>
        /// Is this function resizable
        /// </summary>
        public bool Resizable
        {
            get { return resizable; }
            set { resizable = value; }
        }

        /// <summary>
        /// Name of the function button
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// If the tool is currently enabled
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Function represented by the button
        /// </summary>
        public DtmFunctions.FunctionID Id
        {
            get { return id; }
            set { id = value; }
        }

 
        /// <summary>
        /// ProgId and ClassId do not derive from each other. Setting one leaves the other
        /// unchanged, empty by default.
        /// </summary>
        public string ProgId
        {
            get { return progId; }
            set { progId = value; }
        }

        public string ClassId
        {
            get { return classId; }
            // Any value is stored as given, including null or an empty string.
            set 
            {
                classId = value;
            }
        }
        
        /// <summary>
        /// is the function currently visible
        /// </summary>
        public bool Visible
        {
            // A fresh instance is hidden until a caller sets this to true.
            get { return visible; }
            set { visible = value; }
        }




        #endregion


    }
    #endregion




}
