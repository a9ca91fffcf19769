/*
 * Holds the serializable transaction list of a device description and the queries run over it.
 * Transactions wraps a TransactionCollection, and its XmlArrayItem attributes let one Items array
 * hold and round-trip the listed Transaction subclasses. Group membership comes from each
 * transaction's constant "TransactionGroup" property. GetGroupNames lists the distinct group
 * values; GetTransactionsForGroup filters by one value, and an empty name selects the transactions
 * that have no such property. TransactionCollection adds a case-insensitive name lookup and
 * address lookups limited to VvoG3Transaction items. TransactionContent describes one parameter
 * carried by a transaction.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
  public class Transactions
  {
    //
    // Declarations
    //
    private string version;
    /// <summary>
    /// Each concrete Transaction type stored in Items must be listed here. The serializer cannot
    /// write an unlisted subclass and fails with InvalidOperationException.
    /// </summary>
    [XmlArrayItemAttribute(typeof(ComplexTransaction))]
    [XmlArrayItemAttribute(typeof(VvoTransaction))]
    [XmlArrayItemAttribute(typeof(VvoArrayTransaction))]
    [XmlArrayItemAttribute(typeof(VvoG3Transaction))]
    [XmlArrayItemAttribute(typeof(HartTransaction))]
    [XmlArrayItemAttribute(typeof(Transaction))]
    public TransactionCollection Items;

    /// <summary>
    /// Konstruktor
    /// </summary>
    public Transactions()
    {
      Items = new TransactionCollection();
      version = "0.0.0";
    }
    //
    // Implementation
    //
    [XmlAttributeAttribute()]
    public string Version
    {
      get { return version; }
      set { version = value; }
    }
    /// <summary>
    /// Liefert die erste Transaction die den gewünschten Content enthält
    /// </summary>
    /// <param name="contentName">Name des gesuchten Contents</param>
    /// <returns>Gefundene Transaktion oder null</returns>
    public Transaction GetItemForContent(string contentName)
    {
      // Searches transactions in Items order and each one's Content in order. It returns the first
      // transaction holding a content whose ParameterName equals the argument exactly, so a
      // parameter carried by several transactions always resolves to the earliest one. Returns
      // null if none match.
      foreach (Transaction t in Items)
      {
        foreach (TransactionContent content in t.Content)
          if (content.ParameterName == contentName) return t;
      }
      return null;
    }
    /// <summary>
    /// liefert alle Gruppen
    /// </summary>
    /// <returns>Stringliste der Namensgruppen</returns>
    public string[] GetGroupNames()
    {
      // Keeps group names in order of first appearance, and ArrayList.Contains drops repeats.
      // Example: groups "A", "B", "A" and one transaction without a group give ["A", "B"]. A
      // transaction is skipped if it has no "TransactionGroup" property or that property is not an
      // ElementPropertyConst.
      ArrayList grpList = new ArrayList();

      foreach (Transaction t in Items)
      {
        ElementPropertyConst grpProp = t.PropertyList.GetItemByName("TransactionGroup") as ElementPropertyConst;
        if (grpProp != null && !grpList.Contains(grpProp.ConstValue))
          grpList.Add(grpProp.ConstValue);
      }
      string[] retArr = new string[grpList.Count];
      int i;
      for (i = 0; i < grpList.Count; i++)
        retArr[i] = grpList[i].ToString();
      return retArr;
    }
    /// <summary>
    /// Liefert alle Transaktionen die die gewünschte Gruppenzugehörigkeit besitzt
    /// </summary>
    /// <param name="TransactionGroupName">gewünschte Gruppe</param>
    /// <returns>Transaktionsliste der gewählten Gruppe</returns>
    public TransactionCollection GetTransactionsForGroup(string TransactionGroupName)
    {
      // Fills two buckets in one pass: coll gets the transactions whose group value matches, and
      // collForAll gets those without a constant group property.
      TransactionCollection coll = new TransactionCollection();
      TransactionCollection collForAll = new TransactionCollection();
      foreach (Transaction t in Items)
      {
        ElementPropertyConst grpProp = t.PropertyList.GetItemByName("TransactionGroup") as ElementPropertyConst;
        if (grpProp != null)
        {
          if (grpProp.ConstValue == TransactionGroupName) coll.Add(t);
        }
        else
          collForAll.Add(t);
      }
      // An empty name returns only the ungrouped transactions, not all of them. A transaction
      // whose group value is itself "" goes into coll, which is not returned in this case.
      if (TransactionGroupName == String.Empty) return collForAll;
      return coll;
    }
  }

  public class ComplexTransaction : Transaction
  {
    private string algorithm;

    public ComplexTransaction()
      : base()
    {
    }

    [XmlAttributeAttribute()]
    public string Algorithm
    {
      get { return algorithm; }
      set { algorithm = value; }
    }
    #region Comparing

    /// <summary>
    /// Compares the inherited scalar fields plus Algorithm, stopping at the first difference.
    /// Content and property lists are compared by CompareContensAndProperties.
    /// </summary>
    public bool CompareTo(ComplexTransaction obj)
    {
      if (Name != obj.Name) return false; 
      if (Protocol != obj.Protocol) return false; 
      if (UsedByDtm != obj.UsedByDtm) return false; 
      if (UsedByEdd != obj.UsedByEdd) return false; 
      if (Algorithm != obj.Algorithm) return false; 
      if (IsCommand != obj.IsCommand) return false; 
      if (FFrecordName != obj.FFrecordName) return false; 
      if (Note != obj.Note) return false;      
      if (!CompareContensAndProperties(obj)) return false;
      return true;
    }
    #endregion
  }

  /// <summary>
  /// One entry of Transaction.Content. GetItemForContent matches on ParameterName.
  /// </summary>
  public class TransactionContent
  {
    //
    // Declarations
    //

    private string parameterName;
    private VvoTransaction.VVODataTypes vvoDataType;
    private string itemMask;
    private int arrayLength;
    private string structureElementName;
    private int version;
    private string note;

    public TransactionContent()
    {
      parameterName = "";
      itemMask = "";
      arrayLength = 0;
      structureElementName = "";
      // Version starts at 1 while ArrayLength starts at 0. DataType is not set here, so it keeps
      // the enum's zero value.
      version = 1;
      note = "";
    }

    [XmlAttributeAttribute()]
    public string ParameterName
    {
      get { return parameterName; }
      set { parameterName = value; }
    }

    [XmlAttributeAttribute()]
    public VvoTransaction.VVODataTypes DataType
    {
      get { return vvoDataType; }
      set { vvoDataType = value; }
    }

    [XmlAttributeAttribute()]
    public string ItemMask
    {
      get { return itemMask; }
      set { itemMask = value; }
    }

    [XmlAttributeAttribute()]
    public int Version
    {
      get { return version; }
      set { version = value; }
    }

    [XmlAttributeAttribute()]
    public int ArrayLength
    {
      get { return arrayLength; }
      set { arrayLength = value; }
    }

    [XmlAttributeAttribute()]
    public string StructureElementName
    {
      get { return structureElementName; }
      set { structureElementName = value; }
    }

    [XmlAttributeAttribute()]
    public string Note
    {
      get { return note; }
      set { note = value; }
    }
  }

  public class TransactionCollection : System.Collections.CollectionBase
  {
    //
    // Implementation
    //

    /// <summary>
    /// Index-Zugriff auf die Collection
    /// </summary>
    public Transaction this[int index]
    {
      get { return ((Transaction)List[index]); }
      set { List[index] = value; }
    }

    /// <summary>
    /// Hinzufügen eines Items in die Collection
    /// </summary>
    public int Add(Transaction value)
    { 
      return(List.Add(value)); 
    }

    /// <summary>
    /// Item-Name-Zugriff auf die Collection
    /// </summary>
    public Transaction this[string name]
    {
      get { return GetItemByName(name); }
      set 
      { 
        for (int i = 0; i < List.Count; i++)
        {
          if (((Transaction)List[i]).Name == name)
          {
            List[i] = value;
            return;
          }
        }
        List.Add(value);
      }
    }

    /// <summary>
    /// Bestimmen des Items in der Collection
    /// </summary>
    public int IndexOf(Transaction value) 
    { 
      return(List.IndexOf(value)); 
    }

    /// <summary>
    /// Einfügen eines Items in die Collection
    /// </summary>
    public void Insert(int index, Transaction value) 
    { 
      List.Insert(index, value); 
    }

    /// <summary>
    /// Entfernen eines Items der Collection
    /// </summary>
    public void Remove(Transaction value) 
    { 
      List.Remove(value); 
    }

    public bool Contains(Transaction value)
    {
      return (List.Contains(value));
    }

    /// <summary>
    /// sucht Transaktionselement anhand ihres Namen
    /// </summary>
    /// <param name="name">Tansaktionsname nach dem gesucht werden soll</param>
    /// <returns>Transaktionselement</returns>
    public Transaction GetItemByName(string name)
    {
      // Case-insensitive: both sides go through ToUpper. A null argument or a null item Name
      // throws. The string indexer setter compares case-sensitively instead, so assigning
      // this["abc"] when an item "ABC" exists appends a new item, although the getter would return
      // "ABC".
      for (int i = 0; i < List.Count; i++)
      {
        if (((Transaction)List[i]).Name.ToUpper() == name.ToUpper())
          return (Transaction)List[i];
      }
      return null;
    }

    /// <summary>
    /// sucht FF-Transaktionselement anhand ihrer FF-Adresse
    /// </summary>
    /// <param name="number">Adresse nach der gesucht werden soll</param>
    /// <returns>Transaktionselement</returns>
    public VvoG3Transaction GetVVO3TransactionByAdress(int number)
    {
      // Only VvoG3Transaction items count; the as-cast skips every other type. Returns the first
      // one whose Index equals number, or null.
      for (int i = 0; i < List.Count; i++)
      {
        VvoG3Transaction vvoTransaction = ((Transaction)List[i]) as VvoG3Transaction;
        if (vvoTransaction != null)
        {
          if (vvoTransaction.Index == number)
            return vvoTransaction;
        }
      }
      return null;
    }

    /// <summary>
    /// sucht FF-Transaktionselement anhand ihrer FF-Adresse und BUS-Typ
    /// </summary>
    /// <param name="number">Adresse nach der gesucht werden soll</param>
    /// <returns>Transaktionselement</returns>
    public VvoG3Transaction GetVVO3TransactionByAdressAndBusType(int number, Transaction.BusType busType)
    {
      // Same scan as above, but FieldbusType must also equal busType. Two items with the same
      // Index and different bus types can therefore be told apart.
      for (int i = 0; i < List.Count; i++)
      {
        VvoG3Transaction vvoTransaction = ((Transaction)List[i]) as VvoG3Transaction;
        if (vvoTransaction != null)
        {
          if (vvoTransaction.Index == number && vvoTransaction.FieldbusType == busType)
            return vvoTransaction;
        }
      }
      return null;
    }


  }
}
