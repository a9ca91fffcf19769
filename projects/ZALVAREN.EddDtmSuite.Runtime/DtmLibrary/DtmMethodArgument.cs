using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// This class provides the variables and context used in every DTM method.
    /// <br>It will be handed over as a parameter into each DTM method.</br>
    /// </summary>
    public class DtmMethodArgument
    {
        /// <summary>
        /// The reason for starting the method (postEdit, postLoad)
        /// </summary>
        public enum MethodCause { undefined, postEdit, postLoad, MethodTransactions, ONLINE, OnlineMenu, OFFLINE, OTHERS };
  
        /// <summary>
        /// Every field may stay null depending on the constructor used; methods must check before
        /// use.
        /// </summary>
        private InstanceVariables variables;
        private DtmContext context;
        private TextProvider dictionary;
        private Parameters parameterList;
        private int blockNo;

        /// <summary>
        /// Only the parameterless constructor sets this explicitly; the others leave it at the
        /// enum's zero value, which is also undefined.
        /// </summary>
        private MethodCause cause;

        /// <summary>
        /// No constructor initializes this, so it is null until set.
        /// </summary>
        private string valueToCheck;
        private string postEditOldValue;
        
        private bool assistantMode;
        private string outParameter;
        private bool generateMaxEnumList;

        /// <summary>
        /// All references stay null; Variables, Context and BlockNo have no setters, so an instance
        /// built this way keeps them null and zero.
        /// </summary>
        public DtmMethodArgument()
        {
            variables = null;
            context = null;
            dictionary = null;
            parameterList = null;
            blockNo = 0;
            cause = MethodCause.undefined;
            postEditOldValue = "";
            assistantMode = false;
            outParameter = "";
            generateMaxEnumList = false;
        }

        /// <summary>
        /// Initializes a new instance of the DtmMethodArgument class
        /// </summary>
        /// <param name="variables"></param>
        public DtmMethodArgument(InstanceVariables variables)
        {
            this.variables = variables;
            this.context = null;
            this.dictionary = null;
            this.parameterList = null;
            this.blockNo = 0;
            postEditOldValue = "";
            assistantMode = false;
            outParameter = "";
            generateMaxEnumList = false;
        }

        /// <summary>
        /// Initializes a new instance of the DtmMethodArgument class
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="context"></param>
        /// <param name="dictionary"></param>
        public DtmMethodArgument(InstanceVariables variables, DtmContext context, TextProvider dictionary)
        {
            this.variables = variables;
            this.context = context;
            this.blockNo = 0;
            this.dictionary = dictionary;
            this.parameterList = null;
            postEditOldValue = "";
            assistantMode = false;
            outParameter = "";
            generateMaxEnumList = false;
        }

        /// <summary>
        /// Initializes a new instance of the DtmMethodArgument class
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="context"></param>
        /// <param name="dictionary"></param>
        /// <param name="blockNo"></param>
        public DtmMethodArgument(InstanceVariables variables, DtmContext context, TextProvider dictionary, int blockNo)
        {
            this.variables = variables;
            this.context = context;
            // blockNo can only be set through a constructor; it is read-only afterwards.
            this.blockNo = blockNo;
            this.dictionary = dictionary;
            this.parameterList = null;
            postEditOldValue = "";
            assistantMode = false;
            outParameter = "";
            generateMaxEnumList = false;
        }

        /// <summary>
        /// Initializes a new instance of the DtmMethodArgument class
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="context"></param>
        /// <param name="dictionary"></param>
        /// <param name="blockNo"></param>
        /// <param name="parameterList"></param>
        public DtmMethodArgument(InstanceVariables variables, DtmContext context, TextProvider dictionary, int blockNo, Parameters parameterList)
        {
            // The only constructor that sets the parameter list; the others leave it null until
            // the property is assigned.
            this.variables = variables;
            this.context = context;
            this.blockNo = blockNo;
            this.dictionary = dictionary;
            this.parameterList = parameterList;
            postEditOldValue = "";
            assistantMode = false;
            outParameter = "";
            generateMaxEnumList = false;
        }

        #region Access Methods
        /// <summary>
        /// The reason for starting the method (postEdit, postLoad)
        /// </summary>
        public MethodCause Cause
        {
            get { return cause;}
            set { cause=value;}
        }

        /// <summary>
        /// Gets the InstanceVariables containing all variables
        /// </summary>
        public InstanceVariables Variables
        {
            get { return variables;}
        }

        /// <summary>
        /// The DM Context that provides calls to the DM e.g. services
        /// </summary>
        public DtmContext Context
        {
            // Read-only; null unless one of the constructors taking a context was used.
            get { return context;}
        }

        /// <summary>
        /// Gets the text variables  
        /// </summary>
        public TextProvider Dictionary
        {
            get { return dictionary;}
            set { dictionary = value;}
        }

        /// <summary>
        /// Gets the BlockNo
        /// </summary>
        public int BlockNo
        {
            get { return blockNo;}
        }
        /// <summary>
        /// Gets and sets the parameter list
        /// </summary>
        public Parameters ParameterList
        {
            get { return parameterList;}
            set { parameterList=value;}
        }

        /// <summary>
        /// Value of variable that has been changed
        /// </summary>
        public string ValueToCheck
        {
            get { return valueToCheck;}
            set { valueToCheck=value;}
        }

        /// <summary>
        /// Gets and sets the old value returned by a callbach method after a variable is changed
        /// </summary>
        public string PostEditOldValue
        {
            get { return postEditOldValue; }
            set { postEditOldValue = value; }
        }

        /// <summary>
        /// Gets and sets assistentMode (if the Dtm Data is required for a dialog)
        /// </summary>
        public bool AssistantMode
        {
            get { return assistantMode; }
            set { assistantMode = value; }
        }

        /// <summary>
        /// Gets and sets the OutPutParameter
        /// </summary>
        public string OutParameter
        {
            get { return outParameter; }
            set { outParameter = value; }
        }

        /// <summary>
        /// Gets and sets whether the maximum enum list is generated
        /// </summary>
        public bool GenerateMaxEnumList
        {
            get { return generateMaxEnumList; }
            set { generateMaxEnumList = value; }
        }

        #endregion
    }

}
