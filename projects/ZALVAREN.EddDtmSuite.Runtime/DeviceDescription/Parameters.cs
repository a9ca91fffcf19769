using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	public class Parameters
	{
		private string version;
		[XmlArrayItemAttribute(typeof(Parameter))]		
		public ParameterCollection Items;
		public Parameters()
		{
			Items = new ParameterCollection();
			version = "0.0.0";
		}

		[XmlAttributeAttribute()]
		public string Version
		{
			get { return version; }
			set { version = value; }
		}
    /// <summary>
    /// liefert alle Parameternamen eines Parameters
    /// </summary>
    /// <returns>Namensliste der Parameter</returns>
    public string[] GetParameterNames()
    {
      string[] ret = new string[Items.Count];
      for (int i = 0; i < Items.Count; i++)
        ret[i] = Items[i].Name;
      return ret;
    }
    /// <summary>
    /// liefert alle Parameternamen die einen Parameter referenzieren
    /// </summary>
    /// <param name="ReferencedParametername">gesuchter referenzierter Parameter</param>
    /// <returns>Namensliste der Parameter die auf den gesuchten Parameter verweisen</returns>
    public string[] GetParameterNamesWhoReference(string ReferencedParametername)
    {
      ArrayList arlRefParameter = new ArrayList();
      // A parameter is listed once for each referencing property, so its name may appear several
      // times.
      foreach (Parameter p in Items)
        foreach (ElementProperty ep in p.PropertyList)
        {
          ElementPropertyReference epr = ep as ElementPropertyReference;
          if (epr != null && epr.VariableReference == ReferencedParametername) arlRefParameter.Add(p.Name);
        }
      string[] ret = new string[arlRefParameter.Count];
      for (int i = 0; i < arlRefParameter.Count; i++)
        ret[i] = arlRefParameter[i].ToString();
      return ret;
    }
    /// <summary>
    /// liefert einen Parameter anhand seines Alias
    /// </summary>
    /// <param name="alias">zu suchender Alias-Wert des Parameters</param>
    /// <returns>gesuchter Parameter</returns>
    public Parameter GetUniqueParameter(string alias)
    {
      // Per entry, a constant Alias is tried before the Name, and the first entry matching either
      // wins; a name can therefore shadow a later parameter's alias.
      Parameter ret = null;
      for (int i = 0; i < Items.Count; i++)
      {
        ElementPropertyConst prop = Items[i].PropertyList.GetItemByName("Alias") as ElementPropertyConst;
        if (prop !=  null && alias == prop.ConstValue)
        {
          ret = Items[i];
          break;
        }
        else if(alias == Items[i].Name)
        {
          ret = Items[i];
          break;
        }
      }
      return ret;
    }
    /// <summary>
    /// Holt einen Parameternamen über seinen Alias-Wert
    /// </summary>
    /// <param name="alias">zu suchender Alias-Wert des Parameters</param>
    /// <returns>gesuchter Name des Parameters</returns>
    public string GetUniqueParameterName(string alias)
    {
      // Same search as GetUniqueParameter, but yields an empty string instead of null when nothing
      // matches.
      string ret = "";
      for (int i = 0; i < Items.Count; i++)
      {
        ElementPropertyConst prop = Items[i].PropertyList.GetItemByName("Alias") as ElementPropertyConst;
        if (prop != null && alias == prop.ConstValue)
        {
          ret = Items[i].Name;
          break;
        }
        else if (alias == Items[i].Name)
        {
          ret = Items[i].Name;
          break;
        }
      }
      return ret;
    }
  }
}
