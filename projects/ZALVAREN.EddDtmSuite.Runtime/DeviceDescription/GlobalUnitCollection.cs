/*
 * Typed list of GlobalUnit entries on CollectionBase, searchable by ID, label, HART unit code or
 * PAFF unit code; each lookup scans in order and returns the first match or null.
 */
using System;
using System.Collections;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// Summary description for GlobalUnitCollection.
    /// </summary>
    public class GlobalUnitCollection : CollectionBase
    {

        #region public  Members
        public GlobalUnit this[int index]
        {
            get
            {
                return ((GlobalUnit)List[index]);
            }
            set
            {
                List[index] = value;
            }
        }
        public GlobalUnit this[string id]
        {
            get
            {
                return (GetItemById(id));
            }
            set
            {
                // The setter compares IDs exactly, while the getter goes through GetItemById,
                // which ignores case, so setting kg does not replace an existing KG but getting kg
                // finds it.
                for (int i = 0; i < List.Count; i++)
                {
                    if (((GlobalUnit)List[i]).Id == id)
                    {
                        List[i] = value;
                        return;
                    }
                }
                List.Add(value);
            }
        }

        public int Add(GlobalUnit value)
        {
            return (List.Add(value));
        }

        public int IndexOf(GlobalUnit value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, GlobalUnit value)
        {
            List.Insert(index, value);
        }

        public void Remove(GlobalUnit value)
        {
            List.Remove(value);
        }

        public bool Contains(GlobalUnit value)
        {
            return (List.Contains(value));
        }

        public GlobalUnit GetItemById(string id)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Both sides are upper-cased, so degC matches DEGC; a null id, or a unit whose Id
                // is null, throws NullReferenceException.
                if (((GlobalUnit)List[i]).Id.ToUpper() == id.ToUpper())
                {
                    return ((GlobalUnit)List[i]);
                }
            }
            return null;
        }

        /// <summary>
        /// Labels are matched case-insensitively like IDs; the first unit with that label wins if
        /// several share it.
        /// </summary>
        public GlobalUnit GetItemByLabel(string label)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (((GlobalUnit)List[i]).Label.ToUpper() == label.ToUpper())
                {
                    return ((GlobalUnit)List[i]);
                }
            }
            return null;
        }

        public GlobalUnit GetItemByHartUnitCode(int unitCode)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Comparing the codes as upper-cased text gives the same result as comparing the
                // integers, e.g. 12 matches only 12.
                if (((GlobalUnit)List[i]).UnitCodeHart.ToString().ToUpper() == unitCode.ToString().ToUpper())
                {
                    return ((GlobalUnit)List[i]);
                }
            }
            return null;
        }

        public GlobalUnit GetItemByPAFFUnitCode(int unitCode)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Same rule as the HART lookup, applied to UnitCodePAFF.
                if (((GlobalUnit)List[i]).UnitCodePAFF.ToString().ToUpper() == unitCode.ToString().ToUpper())
                {
                    return ((GlobalUnit)List[i]);
                }
            }
            return null;
        }
        #endregion

    }
}
