/*
 * Typed list of selection-list entries on CollectionBase, with access by position and by ID, and
 * retrieval of every entry sharing an enumeration value.
 */
using System;
using System.Collections;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
   /// <summary>
   /// Summary description for GenericSelectionListItemCollection.
   /// </summary>
   public class GenericSelectionListItemCollection : CollectionBase
   {
   
       #region public  Members
        public GenericSelectionListItem this[int index]
        {
            get
            {
                return ((GenericSelectionListItem) List[index]);
            }
            set
            {
                List[index] = value;
            }
        }
        public GenericSelectionListItem this[string id]
        {
            get
            {
                return (GetItemByID(id));
            }
            // Setting by ID overwrites the first entry with that ID, otherwise appends the value.
            set
            {
                for(int i = 0;i < List.Count;i++)
                {
                    if (((GenericSelectionListItem)List[i]).ID == id)
                    {
                        List[i] = value;
                        return;
                    }
                }
                List.Add(value);
            }
        }

        public int Add(GenericSelectionListItem value)
        {    
            return (List.Add(value));    
        }

        public int IndexOf(GenericSelectionListItem value) 
        {    
            return (List.IndexOf(value));    
        }

        public void Insert(int index, GenericSelectionListItem value) 
        {    
            List.Insert(index, value);    
        }

        public void Remove(GenericSelectionListItem value)
        {    
            List.Remove(value);    
        }

        public bool Contains(GenericSelectionListItem value) 
        {
            return (List.Contains(value));    
        }
        
        
        /// <summary>
        /// Removes only the first entry with a matching ID, compared exactly and case-sensitively;
        /// an unknown ID leaves the list unchanged.
        /// </summary>
        public void Remove(string id)
        {    

            for(int i = 0;i < List.Count;i++)            {
                if ( ((GenericSelectionListItem)List[i]).ID==id)
                {
                    List.Remove((GenericSelectionListItem)List[i]);
                    // Stopping here matters: the removal shifts later entries down, so continuing
                    // the loop would skip the next one.
                    break;
                }
            }
        }
        
        
        /// <summary>
        /// Returns the first entry with that ID, or null.
        /// </summary>
        public GenericSelectionListItem GetItemByID(string id)
        {    
            for(int i = 0;i < List.Count;i++)            {
                if (((GenericSelectionListItem)List[i]).ID==id)
                  return ((GenericSelectionListItem)List[i]);
            }
            return null;    
        }

         /// <summary>
         /// Unlike the ID lookup, this returns all matches in list order as an array sized exactly
         /// to them; no match gives an empty array, not null.
         /// </summary>
         public GenericSelectionListItem[] GetItemsByEnumerationValue(string enumValue)
        {    
            int debug_count = 0;
            // The first pass only counts matches so the array can be allocated once at the right
            // length; the second pass fills it.
            for(int i = 0;i < List.Count;i++)
            {
                if (((GenericSelectionListItem)List[i]).EnumValue==enumValue)
                {
                    debug_count++;
                }
            }
            GenericSelectionListItem[] items = new GenericSelectionListItem[debug_count];

            int num_j = 0;
            for(int i = 0;i < List.Count;i++)
            {
                if (((GenericSelectionListItem)List[i]).EnumValue==enumValue)
                {
                    items[num_j] = ((GenericSelectionListItem)List[i]);
                    num_j++;
                }
            }
            return items;
        }
        #endregion

      }
}
