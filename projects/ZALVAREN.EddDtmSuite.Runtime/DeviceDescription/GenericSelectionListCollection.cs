/*
 * Typed list of selection lists on CollectionBase, with positional access and lookup by the list's
 * Name.
 */
using System;
using System.Collections;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
   /// <summary>
   /// Summary description for GenericSelectionListCollection.
   /// </summary>
   public class GenericSelectionListCollection : CollectionBase
   {
   
       #region public  Members
        /// <summary>
        /// Getting casts the stored object back; an out-of-range index throws
        /// ArgumentOutOfRangeException from the underlying list.
        /// </summary>
        public GenericSelectionList this[int index]
        {
            get
            {
                return ((GenericSelectionList) List[index]);
            }
            set
            {
                List[index] = value;
            }
        }

        public GenericSelectionList this[string name]
        {
            get
            {
                return (GetItemByName(name));
            }
            // Setting by name overwrites the first list with that Name, or appends the value when
            // no list has it; the stored value's own Name is not checked against the key.
            set
            {
                for(int i = 0;i < List.Count;i++)
                {
                    if (((GenericSelectionList)List[i]).Name == name)
                    {
                        List[i] = value;
                        return;
                    }
                }
                List.Add(value);
            }
        }

        /// <summary>
        /// Returns the index where the list was added.
        /// </summary>
        public int Add(GenericSelectionList value)
        {
            return (List.Add(value));    
        }

        public int IndexOf(GenericSelectionList value) 
        {    
            return (List.IndexOf(value));    
        }

        public void Insert(int index, GenericSelectionList value) 
        {    
            List.Insert(index, value);    
        }

        public void Remove(GenericSelectionList value)
        {    
            List.Remove(value);    
        }

        public bool Contains(GenericSelectionList value) 
        {
            return (List.Contains(value));    
        }
        
        /// <summary>
        /// Linear, case-sensitive search returning the first list with that Name, or null when none
        /// matches.
        /// </summary>
        public GenericSelectionList GetItemByName(string name)
        {
            for(int i = 0;i < List.Count;i++)
            {
                if (((GenericSelectionList)List[i]).Name==name)
                {
                    return ((GenericSelectionList)List[i]);
                }
            }    
            return null;    
        }
        #endregion

      }
}
