/*
 * Models a selection or unit list: its descriptive attributes, its entries and a list of element
 * properties, all laid out for XML serialization. CompareTo checks two lists field by field and
 * position by position, and CreateNewSelectionListItemId derives the next free entry ID from the
 * existing ones.
 */
using System;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
   /// <summary>
   /// Summary description for GenericSelectionList.
   /// </summary>
   public class GenericSelectionList
   {
       #region enums
       public enum ListTypes  
       {
           SelectionList, UnitList
       }
       #endregion
       
       #region private
       private string name;
        private string description;
        private bool bitEnum;
        private ListTypes listType;
        private string size;
        private string note;
        private GenericSelectionListItemCollection items;
        private ElementProperties propertyList;
       #endregion

       #region public
       [XmlAttribute] public string Name { get {return name;} set {name = value;} }
        [XmlAttribute] public string Description { get {return description;} set {description = value;} }
        [XmlAttribute] public bool BitEnum { get {return bitEnum;} set {bitEnum = value;} }
        [XmlAttribute] public ListTypes ListType { get {return listType;} set {listType = value;} }
        [XmlAttribute] public string Size { get {return size;} set {size = value;} }
        [XmlAttribute] public string Note { get {return note;} set {note = value;} }
        [XmlArrayItem( typeof(GenericSelectionListItem))] public GenericSelectionListItemCollection Items { get {return items;} set {items = value;} }        
        /// <summary>
        /// Each derived property type is listed so XmlSerializer can write and read every subclass
        /// in this list and restore its concrete type.
        /// </summary>
        [XmlArrayItem( typeof(ElementProperty)), XmlArrayItem(typeof(ElementPropertyReference)), XmlArrayItem(typeof(ElementPropertyConst)),XmlArrayItem(typeof(ElementPropertyMethod))] public ElementProperties PropertyList { get { return propertyList; } set { propertyList = value; }     }
       #endregion

        #region ctor/dtor
       /// <summary>
       /// Size is the only string left null here.
       /// </summary>
       public GenericSelectionList()
       {
            name = "";
            description = "";
            bitEnum = false;
            listType = ListTypes.SelectionList;
            items = new GenericSelectionListItemCollection();
            note = "";
            propertyList = new ElementProperties();
       }  
#endregion

        #region methods
        /// <summary>
        /// Returns true only when all attributes, the property lists and the items match in order;
        /// obj must not be null, and BitEnum and ListType are compared through their text, which
        /// gives the same result as comparing the values.
        /// </summary>
        public bool CompareTo(GenericSelectionList obj)
        {
            if (this.Name!=obj.Name) return false;
            if (this.Description!=obj.Description) return false;
            if (this.BitEnum.ToString()!=obj.BitEnum.ToString()) return false;
            if (this.ListType.ToString()!=obj.ListType.ToString()) return false;
            if (this.Size!=obj.Size) return false;
            if (this.Note!=obj.Note) return false;

            // Properties are paired by position and must be of the same kind; a constant against a
            // reference, or a pair matching none of the three kinds, makes the lists unequal.
            if (this.propertyList.Count != obj.PropertyList.Count) return false;
           for(int num_i = 0;num_i < this.propertyList.Count;num_i++)
           {
               ElementPropertyConst objConst1, objConst2;
               ElementPropertyReference objRef1, objRef2;
               ElementPropertyMethod objMet1, objMet2;
               objConst1  = this.PropertyList [num_i] as ElementPropertyConst;
               objConst2 = obj.PropertyList[num_i]  as ElementPropertyConst;
               // The constant kind is tested first, then reference, then method; each kind
               // compares Name, ReturnType and its own value field.
               if (objConst1 != null && objConst2 != null)
                   {
                       if(objConst1.Name != objConst2.Name) return false;
                       if(objConst1.ReturnType.ToString() != objConst2.ReturnType.ToString()) return false;
                       if(objConst1.ConstValue != objConst2.ConstValue) return false;
                   }
               else
                   {
                       objRef1  = this.PropertyList [num_i] as ElementPropertyReference;
                       objRef2 = obj.PropertyList[num_i]  as ElementPropertyReference;
                       if (objRef1!= null && objRef2 != null)
                       {
                           if(objRef1.Name != objRef2.Name) return false;
                           if(objRef1.ReturnType.ToString() != objRef2.ReturnType.ToString()) return false;
                           if(objRef1.VariableReference != objRef2.VariableReference) return false;
                       }
                       else
                       {
                           objMet1  = this.PropertyList [num_i] as ElementPropertyMethod;
                           objMet2 = obj.PropertyList[num_i]  as ElementPropertyMethod;
                           if (objMet1!= null && objMet2 != null)
                           {
                               if(objMet1.Name != objMet2.Name) return false;
                               if(objMet1.ReturnType.ToString() != objMet2.ReturnType.ToString()) return false;
                               if(objMet1.Function != objMet2.Function) return false;
                           }
                       else
                           return false;
                       }
                   }
           }


            // Items are also paired by position; a position where either side holds null is
            // skipped rather than counted as a difference.
            if (this.items.Count != obj.Items.Count) return false;
            for (int i = 0; i < this.items.Count; i++)
                if(this.items[i]!=null && obj.Items[i]!=null)
                    if (!this.items[i].CompareTo(obj.Items[i])) return false;
            
            return true;
        }

        /// <summary>
        /// Finds the highest number among IDs of the form prefix_number and returns ID_ followed by
        /// one more, e.g. items ID_3, ID_7 and X give ID_8, and an empty list gives ID_1.
        /// </summary>
        public string CreateNewSelectionListItemId()
        {
            int max = 0;
            foreach(GenericSelectionListItem item in this.items)
            {
                string[] parts = item.ID.Split('_');
                // Any prefix counts, so A_9 yields 9; IDs that split into other than two parts are
                // ignored, but a two-part ID whose second part is not a number makes
                // Convert.ToInt32 throw FormatException.
                if (parts.Length==2)
                {
                    int num = System.Convert.ToInt32(parts[1]);
                    if (num>max) max = num;
                }
            }
            return "ID_" + (max+1).ToString();
        }

        #endregion

    }
}
