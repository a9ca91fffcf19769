/*
 * Describes one entry of a selection list: its ID, enumeration value, bus type, label texts, the
 * version it applies from, and conditions attached to it. All scalar fields are XML attributes,
 * and CompareTo checks two entries field by field, including their conditions in order.
 */
using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
   /// <summary>
   /// Summary description for GenericSelectionListItem.
   /// </summary>
   public class GenericSelectionListItem
   {
   	#region enums
       public enum BusTypes 
       {
           undefined, HART, PB, FF, PB_FF
       }
       #endregion
       
       #region private
       private string id, enumValue;
        private BusTypes busType;
        private string label, labelId, fromVersion;
        private ConditionListCollection conditions;
       #endregion

       #region public
        [XmlAttribute] public string ID { get {return id;} set {id = value;} }
        [XmlAttribute] public string EnumValue { get {return enumValue;} set {enumValue = value;} }
        [XmlAttribute] public BusTypes BusType { get {return busType;} set {busType = value;} }
        [XmlAttribute] public string Label { get {return label;} set {label = value;} }
        [XmlAttribute] public string LabelId { get {return labelId;} set {labelId = value;} }
        [XmlAttribute] public string FromVersion { get { return fromVersion; } set { fromVersion = value; } }
        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer writes it as a child element holding the
        /// conditions.
        /// </summary>
        public ConditionListCollection Conditions { get {return conditions;} set {conditions = value;} }
        
       #endregion
        #region ctor/dtor
       public GenericSelectionListItem()
        {
            id = "";
            enumValue = "0";
            busType = BusTypes.undefined;
            label = "";
            labelId = "";
            fromVersion = "*";
            conditions = new ConditionListCollection();
        }
       #endregion
       #region methods

        /// <summary>
        /// obj must not be null; BusType is compared through its enum text, which is equivalent to
        /// comparing the values.
        /// </summary>
        public bool CompareTo(GenericSelectionListItem obj)
        {
            if (this.ID!=obj.ID) return false;
            if (this.EnumValue!=obj.EnumValue) return false;
            if (this.BusType.ToString()!=obj.BusType.ToString()) return false;
            if (this.Label!=obj.Label) return false;
            if (this.Label!=obj.Label) return false;
            if (this.LabelId!=obj.LabelId) return false;
            if (this.FromVersion != obj.FromVersion) return false;

            // Conditions are paired by position, so the same conditions in another order make the
            // items unequal; a null on either side at a position is skipped.
            if(this.Conditions.Count!=obj.Conditions.Count) return false;
            // compare conditions:
            for (int i=0;i<this.Conditions.Count;i++)
                if(this.conditions[i]!=null && obj.conditions[i]!=null)
                    if (!this.conditions[i].CompareTo(obj.Conditions[i])) return false;
            return true;
        }
       #endregion
  }
}
