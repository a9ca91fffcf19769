using System;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Specialized;

namespace ViewAndPrint
{
    #region DTM Attributes

    #region DTM Vendor

    /// <summary>
    /// This class defines an id for the vendor.
    /// </summary>
    public class DtmVendor : System.Attribute { 
	  #region Fields
        private readonly string id;

	  #endregion

	  #region Constructor
        /// <summary>
        /// Save the id.
        /// </summary>
        /// <param name="id">Id for this vendor.</param>
        public DtmVendor(string id)
        {
            this.id = id;
        }
	  #endregion

	  #region Public Methods
        /// <summary>
        /// Returns the vendor id.
        /// </summary>
        /// <returns>String Id.</returns>
        public string GetId()
        {
            return this.id;
        }
	  #endregion

	  #region Public Static Properties
        /// <summary>
        /// Gets Id for the assembly if this attribute is set in AssemblyInfo.cs. If no attribute is set, the function returns "ZALVAREN".
        /// </summary>
        /// <value>Vendor Id.</value>
        public static string Id
        {
            get
            {
                string _id = "ZALVAREN";

                // GetExecutingAssembly returns the assembly that contains this class, so only that
                // assembly's attribute is read.
                Object[] attributes =
                    Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(DtmVendor), false);

                if (attributes.Length > 0)
                {
                    DtmVendor attr = attributes[0] as DtmVendor;
                    if (attr != null)
                    {
                        _id = attr.GetId();
                    }
                }

                return _id;
            }
        }
	  #endregion
    }

    #endregion

    #endregion

    /// <summary>
    /// Classe per il salvataggio delle impostazioni
    /// </summary>
    [Serializable]
    public class AppData
    {
        /// <summary>
        /// Costruttore
        /// </summary>
        public AppData()
        {
            /*Inizializzazione*/
            Note = "";
            // ItemsOnPage and ValueOfItems are parallel lists: index i of one pairs with index i
            // of the other, so both must always change together.
            ItemsOnPage = new StringCollection();
            ValueOfItems = new StringCollection();
            UseAppDataSelection = true;
        }

        #region Variabili

        [XmlElement()]
        public StringCollection ItemsOnPage;
        [XmlElement()]
        public StringCollection ValueOfItems;
        [XmlElement()]
        public string Note;
        [XmlElement()]
        public bool UseAppDataSelection;

        #endregion

        #region Metodi
        /// <summary>
        /// Add an item
        /// </summary>
        /// <param name="sItem"></param>
        /// <param name="bSelected"></param>
        public void addItem(string sItem, bool bSelected)
        {
            // The match is case-sensitive, so items differing only in case are kept as separate
            // entries.
            if (ItemsOnPage.Contains(sItem))/*Se già c'è lo modifico*/
            {
                ValueOfItems[ItemsOnPage.IndexOf(sItem)] = bSelected.ToString();
            }
            else
            {
                ItemsOnPage.Add(sItem);
                ValueOfItems.Add(bSelected.ToString());
            }
        }

        /// <summary>
        /// Controlla se l'elemento è presente.
        /// </summary>
        /// <param name="sItem">La stringa da controllare.</param>
        /// <returns>Il risultato del controllo.</returns>
        public bool containsItem(string sItem)
        {
            return ItemsOnPage.Contains(sItem);
        }

        /// <summary>
        /// Restituisce il valore dell'item.
        /// </summary>
        /// <param name="sItem">Vale di parametro.</param>
        /// <returns>Il valore dell'item richiesto.</returns>
        public bool valueOfItemItem(string sItem)
        {
            // An unknown item gives IndexOf -1 and the indexer throws. A stored value that
            // bool.Parse cannot read throws FormatException.
            return bool.Parse(ValueOfItems[ItemsOnPage.IndexOf(sItem)]);
        }

        /// <summary>
        /// Restituisce se ci sono item di memorizzati.
        /// </summary>
        /// <returns></returns>
        public bool isEmptyItem()
        {
            return (ItemsOnPage.Count == 0);
        }

        /// <summary>
        /// Elimina tutti gli item.
        /// </summary>
        public void clearItems()
        {
            ItemsOnPage.Clear();
            ValueOfItems.Clear();
        }

        /// <summary>
        /// Elimina i parametri mancanti. E memorizza solo i parametri esistenti.
        /// </summary>        
        public void trim()
        {
            int ecc = 0;
            // The count is taken before any removal; ecc keeps temp within the shrinking list.
            int x = ItemsOnPage.Count;
            for (int i = 0; i < x; i++)
            {
                int temp = i - ecc;
                // Entries removed so far shift later ones left, so subtracting ecc maps the
                // original position i to its current index in both collections.
                int ind = ItemsOnPage.IndexOf(ItemsOnPage[temp]);
                if (ind != temp)
                {
                    // A later duplicate hands its value to the first occurrence before it is
                    // removed, so the last value wins. For example, A,B,A with True,False,False
                    // becomes A,B with False,False.
                    ValueOfItems[ind] = ValueOfItems[temp];
                    ItemsOnPage.RemoveAt(temp);
                    ValueOfItems.RemoveAt(temp);
                    ecc++;
                }
            }
        }
        #endregion
    }
}
