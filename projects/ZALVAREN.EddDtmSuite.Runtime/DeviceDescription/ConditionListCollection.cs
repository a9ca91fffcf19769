/*
 * Keeps conditions in a typed list on top of CollectionBase, casting each stored object back to
 * Condition and offering lookup by PropertyName next to the usual index-based access.
 */
using System;
using System.Collections;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
   /// <summary>
   /// Summary description for ConditionListCollection.
   /// </summary>
   public class ConditionListCollection: CollectionBase
   {
   
       #region public  Members
        public Condition this[int index]
        {
            get
            {
                return ((Condition) List[index]);
            }
            set
            {
                List[index] = value;
            }
        }
        public Condition this[string name]
        {
            get
            {
                return (GetItemByName(name));
            }
            // Setting by name replaces the first condition whose PropertyName matches and appends
            // the value when none does, so this path does not add a second entry for a name
            // already present.
            set
            {
                for(int i = 0;i < List.Count;i++)
                {
                    if (((Condition)List[i]).PropertyName == name)
                    {
                        List[i] = value;
                        return;
                    }
                }
                List.Add(value);
            }
        }

        public int Add(Condition value)
        {    
            
            // Returns the position the new item took, which is the count before adding.
            int num = List.Add(value);    

            
            return (num);    
        }

        public int IndexOf(Condition value) 
        {    
            return (List.IndexOf(value));    
        }

        public void Insert(int index, Condition value) 
        {    
            List.Insert(index, value);    
        }

        public void Remove(Condition value)
        {    
            List.Remove(value);    
        }

        public bool Contains(Condition value) 
        {
            return (List.Contains(value));    
        }
        
        /// <summary>
        /// Linear search returning the first match, or null when no condition carries that name;
        /// the comparison is exact and case-sensitive.
        /// </summary>
        public Condition GetItemByName(string name)
        {
            for(int i = 0;i < List.Count;i++)
            {
                if (((Condition)List[i]).PropertyName==name)
                {
                    return ((Condition)List[i]);
                }
            }    
            return null;    
        }
        #endregion

      }
}
