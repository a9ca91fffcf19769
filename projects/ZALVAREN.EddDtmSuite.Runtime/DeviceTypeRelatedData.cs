/*
 * Carries device-type settings as a plain data object: XmlSerializer writes each of its five
 * properties as an attribute named after the property, and each property only stores and returns
 * its field. The constructor starts the unit table selection at "HART" and platform support at
 * false. The two approval flags start false by the language default, and the DTM type name stays
 * null.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class DeviceTypeRelatedData
    {
        private string unitTableSelection;
        private string dtmTypeName;

        private bool plattformSupport;
        private bool approvalSil;
        private bool approvalWhg;

        /// <summary>
        /// Setting plattformSupport to false repeats the bool default, so only "HART" changes the
        /// start state. XmlSerializer builds the object with this constructor before reading
        /// attributes, so XML without UnitTableSelection keeps "HART".
        /// </summary>
        public DeviceTypeRelatedData()
        {
            unitTableSelection = "HART";
            plattformSupport = false;
        }

        [XmlAttribute()]
        public string UnitTableSelection
        {
            get
            {
                return unitTableSelection;
            }
            set
            {
                unitTableSelection = value;
            }
        }

        [XmlAttribute()]
        public string DtmTypeName
        {
            get
            {
                return dtmTypeName;
            }
            set
            {
                dtmTypeName = value;
            }
        }

        [XmlAttribute()]
        public bool PlattformSupport
        {
            get
            {
                return plattformSupport;
            }
            set
            {
                plattformSupport = value;
            }
        }

        [XmlAttribute()]
        public bool ApprovalSil
        {
            get
            {
                return approvalSil;
            }
            set
            {
                approvalSil = value;
            }
        }

        [XmlAttribute()]
        public bool ApprovalWhg
        {
            get
            {
                return approvalWhg;
            }
            set
            {
                approvalWhg = value;
            }
        }
    }
}
