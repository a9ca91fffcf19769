/*
 * Declares callback signatures for variable editing (start with ref success and message, edit with
 * a new value, end with a changed flag) and for fetching dynamic item data from XML.
 */
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public delegate bool EditVariableEventDelegate(object sender, string variableName, string newValue, bool setModified);

    public delegate void EndVariableEditEventDelegate(object sender, bool variableChanged);

    public delegate void StartVariableEditEventDelegate(object sender, ref bool success, ref string message);
}

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public delegate DynamicItemData GetMvItemData(XmlElement dynInfo, string itemName, DtmMethodArgument arg);
}
