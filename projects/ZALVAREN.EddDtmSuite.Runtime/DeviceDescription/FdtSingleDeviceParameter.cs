/*
 * Converts FDT item-list XML into DtmItemListItem objects and back, using a per-device DtmItemInfo
 * template loaded from the DTM's xml folder. The constructor loads the template and calls
 * updateList, which rebuilds the working document from the saved original text each time. Each
 * rebuild translates labels and expands a "$UseSelectionList" enumerator placeholder from the
 * parameter's selection list. ParameterChanged and ChangeLanguage rerun that rebuild with new
 * dialog values or a new dictionary. Requests are split into read items (DtmItemSelectionList) or
 * write items (DtmItemList), write values can be checked against the template with CheckValue, and
 * GetResponseXml or ErrorResponse build the reply with per-item quality and errors.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// FdtSingleDeviceParameter
    /// </summary>
    public class FdtSingleDeviceParameter
    {
        /// <summary>
        /// Working document: the template after updateList has translated labels and expanded
        /// enumerations. GetResponseXml, GetItemProperties, CheckValue and GetItemsFromInfoList all
        /// query this one.
        /// </summary>
        FdtXmlDocument itemListDoc;
        /// <summary>
        /// Supplies DtmPath for finding the template and the OnError sink for unparsable requests,
        /// and is passed into each ListFunction evaluation.
        /// </summary>
        DtmContext context;
        Parameters parameterList;
        /// <summary>
        /// Latest configuration dialog values, handed to every ListFunction so a selection list can
        /// depend on them; ParameterChanged replaces it.
        /// </summary>
        ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData;
        /// <summary>
        /// Translates labels and the error texts set by CheckValue; ChangeLanguage replaces it.
        /// </summary>
        Runtime.Text.TextProvider dictionary;
        /// <summary>
        /// Untouched template text. updateList reloads it before every pass, so label and
        /// placeholder replacement always start from the raw template.
        /// </summary>
        string originalXml;
        /// <summary>
        /// Set to false by the constructor, to the result of updateList by ParameterChanged, or
        /// directly through the property; ChangeLanguage leaves it as it is.
        /// </summary>
        bool contentChanged;

        /// <summary>
        /// read stands for a DtmItemSelectionList request and write for a DtmItemList request, as
        /// GetItemsFromRequest decides.
        /// </summary>
        public enum RequestType
        {
            read = 0,
            write = 1
        }

        /// <summary>
        /// Chooses the fragment that errorXmlElement returns; commError is written as a "timeout"
        /// communication error.
        /// </summary>
        private enum errorTypes
        {
            noConnection = 0,
            commError = 1,
            dataError = 2,
            noLock = 3
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileRef">xml file</param>
        /// <param name="context">DtmContext</param>
        /// <param name="parameterList">List for all available parameters of actual device. </param>
        /// <param name="devData">Value from configuration dialog para.</param>
        /// <param name="dictionary">Text stream reader of actual device</param>
        public FdtSingleDeviceParameter(string fileRef, DtmContext context, Parameters parameterList, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData, Runtime.Text.TextProvider dictionary)
        {
            this.context = context;
            this.parameterList = parameterList;
            this.devData = devData;
            this.dictionary = dictionary;

            itemListDoc = new FdtXmlDocument();
            // The template is looked for at DtmPath\xml\fileRef. If loading fails, an empty FDT
            // root with the same namespaces takes its place, so later queries run against a list
            // with no items.
            if (!itemListDoc.Load(System.IO.Path.Combine(context.DtmPath, System.IO.Path.Combine("xml", fileRef))))
            {
                System.Diagnostics.Debug.Write("File not found:" + System.IO.Path.Combine(context.DtmPath, fileRef));
                String Initxt = "<FDT xmlns=\"x-schema:DTMItemListSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"></FDT>";
                itemListDoc.LoadXml(Initxt);
                // originalXml is also taken for the fallback so that a later updateList has text
                // to reload.
                originalXml = itemListDoc.Document.InnerXml;
            }
            else
            {
                originalXml = itemListDoc.Document.InnerXml;
                // updateList runs only for a loaded template; the empty fallback has no
                // DtmItemInfo to rewrite.
                updateList();
            }
            // Cleared after the first updateList, whose result is ignored, so a freshly built
            // object reports no change.
            contentChanged = false;
        }

        /// <summary>
        /// Becomes true when ParameterChanged produces a different working document; it can be
        /// cleared through the setter.
        /// </summary>
        public bool ContentChanged
        {
            get
            {
                return contentChanged;
            }
            set
            {
                contentChanged = value;
            }
        }

        /// <summary>
        /// Returns the working document after translation and enumeration expansion, not the raw
        /// template.
        /// </summary>
        public string GetItemList()
        {
            return itemListDoc.Document.InnerXml;
        }

        /// <summary>
        /// Function is called everytime a values in the DTM-Configuration dialog is changed.
        /// </summary>
        /// <param name="newData">Actual values of the Dialog-Control.</param>
        public void ParameterChanged(Variables.InstanceVariables newData)
        {
            devData = newData;
            // The flag is overwritten, not combined: a true value left by an earlier call turns
            // false if this rebuild matches the previous document, so read ContentChanged before
            // the next dialog change.
            contentChanged = updateList();
        }

        public void ChangeLanguage(Runtime.Text.TextProvider dictionary)
        {
            this.dictionary = dictionary;
            // Rebuilds so labels and selection list texts come from the new dictionary; the change
            // result is dropped and ContentChanged is not touched.
            updateList();
        }

        /// <summary>
        /// Builds a reply in which each requested item gets bad quality and an ItemError, without
        /// reading any values. reason "noLock" gives a noLock description and "noConnection" a
        /// communication error carrying tag; any other reason leaves ItemError empty. An unparsable
        /// request is reported by the item getter and gives an empty DtmItemList.
        /// </summary>
        public string ErrorResponse(string itemSelectionList, string tag, string reason)
        {
            // The time is taken once, so every item in the reply carries the same timestamp.
            DateTime dt = DateTime.Now;
            DtmUtil dtmUtil = new DtmUtil();

            ArrayList al = new ArrayList();
            // Same test as GetItemsFromRequest: the tag must appear after position 0, which a
            // leading FDT root element satisfies. Otherwise the text is parsed as a DtmItemList.
            if (itemSelectionList.IndexOf("<DtmItemSelectionList>") > 0)
                al = this.getSelectedItems(itemSelectionList);
            else
                al = this.getItems(itemSelectionList);

            String responsetxt = "<FDT xmlns=\"x-schema:DTMItemListSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
            responsetxt += "<DtmItemList>";
            for (int i = 0; i < al.Count; i++)
            {
                DtmItemListItem item = al[i] as DtmItemListItem;
                responsetxt += "<DtmItem fdt:id=\"#\">".Replace("#", dtmUtil.FormatTextForXML(item.Id));

                // Local time as year-month-dayThour:minute:second with each part padded to two
                // digits, e.g. hour 9 and minute 5 give "09:05".
                responsetxt += "<TimeStamp fdt:time=\"{0}-{1}-{2}T{3}:{4}:{5}\"/>".Replace("{0}", dt.Year.ToString("00")).Replace("{1}", dt.Month.ToString("00")).Replace("{2}", dt.Day.ToString("00")).Replace("{3}", dt.Hour.ToString("00")).Replace("{4}", dt.Minute.ToString("00")).Replace("{5}", dt.Second.ToString("00"));
                responsetxt += "<Quality  qualityBits=\"bad\"/>";
                responsetxt += "<ItemError>";

                // Here tag fills the description argument, which has no effect because the noLock
                // fragment takes no text.
                if (reason == "noLock") responsetxt += this.errorXmlElement(errorTypes.noLock, tag, "");
                // Argument order matters: description is empty and tag fills the tag attribute of
                // the communication error.
                if (reason == "noConnection") responsetxt += this.errorXmlElement(errorTypes.noConnection, "", tag);

                responsetxt += "</ItemError>";
                responsetxt += "</DtmItem>";
            }
            responsetxt += "</DtmItemList></FDT>";
            return responsetxt;
        }

        /// <summary>
        /// Returns one child fragment for ItemError, with tag and description escaped by
        /// FormatTextForXML. dataError adds fdt:descriptor only when description is not empty.
        /// </summary>
        private string errorXmlElement(errorTypes etp, string description, string tag)
        {
            DtmUtil dtmUtil = new DtmUtil();
            String elem = "";

            switch (etp)
            {
                case errorTypes.noConnection:
                    elem += "<fdt:CommunicationError communicationError=\"noConnection\" tag=\"#\"/>".Replace("#", dtmUtil.FormatTextForXML(tag));
                    break;
                case errorTypes.commError:
                    elem += "<fdt:CommunicationError communicationError=\"timeout\" tag=\"#\"/>".Replace("#", dtmUtil.FormatTextForXML(tag));
                    break;
                case errorTypes.dataError:
                    if (description != "")
                        elem += "<ItemErrorDescription itemErrorDescription=\"invalidValue\" fdt:descriptor=\"#\"/>".Replace("#", dtmUtil.FormatTextForXML(description));
                    else
                        elem += "<ItemErrorDescription itemErrorDescription=\"invalidValue\"/>";
                    break;
                case errorTypes.noLock:
                    elem += "<ItemErrorDescription itemErrorDescription=\"noLock\"/>";
                    break;
            }
            return elem;
        }

        /// <summary>
        /// Returns requested items from itemSelectionList
        /// </summary>
        /// <param name="itemSelectionList">itemSelectionList</param>
        /// <returns>ArrayList with DtmItemListItems</returns>
        private ArrayList getSelectedItems(string itemSelectionList)
        {
            ArrayList retVal = new ArrayList();
            FdtXmlDocument doc = new FdtXmlDocument();
            doc.LoadXml(itemSelectionList);
            // A parse failure is reported through OnError and yields an empty list.
            if (doc.Document == null || doc.ParseError != "")
            {
                context.SpecificFunctionContext.OnError("Incorrect DtmItemSelectionList");
                return retVal;
            }
            XmlNode node;
            node = doc.Document;
            // Takes every DtmItemSelection one level below FDT, whatever the list element is
            // called. Only the id is read, so Value stays "".
            foreach (XmlNode itemNode in node.SelectNodes("x:FDT/*/x:DtmItemSelection", doc.NamespaceManager))
            {
                DtmItemListItem item = new DtmItemListItem();
                item.Id = itemNode.Attributes.GetNamedItem("fdt:id").Value;
                // get additional information from Internally used tables
                String dataType, writeAccess;
                dataType = "";
                writeAccess = "";
                // Only the name is kept; dataType and writeAccess are filled and then dropped. For
                // an id missing from the template, GetItemProperties returns false and Name keeps
                // its default.
                this.GetItemProperties(item.Id, ref dataType, ref writeAccess, ref item.Name);
                retVal.Add(item);
            }
            return retVal;
        }

        /// <summary>
        /// Gets xml node x:FDT/x:DtmItemList/x:DtmItem from given string and converts those nodes to DtmItemListItem class.
        /// Saves a list of DtmItemListItems
        /// </summary>
        /// <param name="itemList">string xml document</param>
        /// <returns>ArrayList of DtmItemListItems</returns>
        private ArrayList getItems(string itemList)
        {
            ArrayList retVal = new ArrayList();
            FdtXmlDocument doc = new FdtXmlDocument();
            doc.LoadXml(itemList);
            if (doc.Document == null || doc.ParseError != "")
            {
                context.SpecificFunctionContext.OnError("Incorrect DtmItemList");
                return retVal;
            }

            XmlNode node;
            node = doc.Document;
            // Same pattern for the DtmItem entries of a write request, which also carry values.
            foreach (XmlNode itemNode in node.SelectNodes("x:FDT/*/x:DtmItem", doc.NamespaceManager))
            {
                DtmItemListItem item = new DtmItemListItem();
                item.Id = itemNode.Attributes.GetNamedItem("fdt:id").Value;
                // get additional information from Internally used tables
                String dataType, writeAccess;
                dataType = "";
                writeAccess = "";
                this.GetItemProperties(item.Id, ref dataType, ref writeAccess, ref item.Name);
                // get the variant data type
                XmlElement xt = itemNode.SelectSingleNode("fdt:Variant/fdt:NumberData", doc.NamespaceManager) as XmlElement;
                if (xt != null)
                {
                    item.Value = xt.GetAttribute("number");
                }
                // StringData is read after NumberData, so an item carrying both keeps the string.
                // With neither element present, Value stays "".
                xt = itemNode.SelectSingleNode("fdt:Variant/fdt:StringData", doc.NamespaceManager) as XmlElement;
                if (xt != null)
                {
                    item.Value = xt.GetAttribute("string");
                }
                retVal.Add(item);

            }
            return retVal;
        }
        /// <summary>
        /// Generates a response message for Read Parameter or write parameter.
        /// </summary>
        /// <param name="itemList">Xml Data from request</param>
        /// <param name="request">Identifies the type of the request. Reading or writing an item.</param>
        /// <returns></returns>
        public string GetResponseXml(DtmItemListItem[] itemList, RequestType request, string tag)
        {
            string dataType = "ascii";
            DateTime dt = DateTime.Now;
            DtmUtil dtmUtil = new DtmUtil();
            String responsetxt = "<FDT xmlns=\"x-schema:DTMItemListSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
            responsetxt += "<DtmItemList>";
            System.Diagnostics.Debug.Write("GetResponseXml itemListDoc: " + itemListDoc, "FdtSingleDeviceParameter");
            for (int i = 0; i < itemList.Length; i++)
            {
                // Length before this item's text, so the catch block can cut off an item that was
                // only partly written.
                int itemStart = responsetxt.Length;
                try
                {
                    DtmItemListItem item = itemList[i];
                    // The template's data type chooses between StringData and NumberData; an id
                    // not in the template defaults to ascii, that is StringData.
                    FdtXmlElement xit = itemListDoc.SelectSingleElement("x:FDT/*/x:DtmItemInfo[@fdt:id=" + xpathLiteral(item.Id) + "]");
                    if (xit != null)
                        dataType = xit.GetAttribute("fdt:dataType");
                    else
                        dataType = "ascii";

                    // <DtmItem fdt:id="0001-0081-10">
                    responsetxt += "<DtmItem fdt:id=\"#\">".Replace("#", dtmUtil.FormatTextForXML(item.Id));
                    responsetxt += "<TimeStamp fdt:time=\"{0}-{1}-{2}T{3}:{4}:{5}\"/>".Replace("{0}", dt.Year.ToString("00")).Replace("{1}", dt.Month.ToString("00")).Replace("{2}", dt.Day.ToString("00")).Replace("{3}", dt.Hour.ToString("00")).Replace("{4}", dt.Minute.ToString("00")).Replace("{5}", dt.Second.ToString("00"));
                    // Any error flag switches the item to bad quality with an ItemError and no
                    // value.
                    if (!(item.CommError || item.InvalidValue || item.UnknownItem || item.NoLock))
                    {
                        // ParameterStatus 0 gives good, 29 goodLocalOverride, 30 uncertain and any
                        // other value bad; the value is still sent in each of these cases.
                        if (item.ParameterStatus == 0)
                            responsetxt += "<Quality  qualityBits=\"good\"/>";
                        else if (item.ParameterStatus == 29)
                            responsetxt += "<Quality  qualityBits=\"goodLocalOverride\"/>";
                        else if (item.ParameterStatus == 30)
                            responsetxt += "<Quality  qualityBits=\"uncertain\"/>";
                        else
                            responsetxt += "<Quality  qualityBits=\"bad\"/>";
                        // <fdt:Variant dataType="ascii">
                        responsetxt += "<fdt:Variant dataType=\"#\">".Replace("#", dataType);
                        // ascii, packedAscii and password become StringData; every other type,
                        // including an empty or unknown one, becomes NumberData.
                        switch (dataType)
                        {
                            case "ascii":
                            case "packedAscii":
                            case "password":
                                // <fdt:StringData string="RCV"/>
                                responsetxt += "<fdt:StringData string=\"#\"/>".Replace("#", dtmUtil.FormatTextForXML(item.Value));
                                break;
                            default:
                                // <fdt:NumberData number="1"/>
                                responsetxt += "<fdt:NumberData number=\"#\"/>".Replace("#", dtmUtil.FormatTextForXML(item.Value.Replace(",", ".")));
                                break;
                        }
                        responsetxt += "</fdt:Variant>";
                    }
                    else
                    {
                        responsetxt += "<Quality  qualityBits=\"bad\"/>";
                        responsetxt += "<ItemError>";

                        // Error order: InvalidValue or UnknownItem first, with ErrorDescription,
                        // which CheckValue does not set for unknown items; then NoLock; otherwise
                        // a noConnection error with tag. CommError therefore has no text of its
                        // own and only reaches this last case.
                        if (item.InvalidValue || item.UnknownItem)
                            // <ItemErrorDescription itemErrorDescription="invalidValue" fdt:descriptor="Value out of range. Se..."/>
                            responsetxt += "<ItemErrorDescription itemErrorDescription=\"invalidValue\" fdt:descriptor=\"#\"/>".Replace("#", dtmUtil.FormatTextForXML(item.ErrorDescription));
                        else
                            if (item.NoLock)
                            // <ItemErrorDescription itemErrorDescription="noLock"/>
                            responsetxt += "<ItemErrorDescription itemErrorDescription=\"noLock\"/>";
                        else
                            // <fdt:CommunicationError communicationError="noConnection" tag="USB at S1"/>
                            responsetxt += "<fdt:CommunicationError communicationError=\"noConnection\" tag=\"#\"/>".Replace("#", dtmUtil.FormatTextForXML(tag));
                        responsetxt += "</ItemError>";
                    }
                    responsetxt += "</DtmItem>";
                }
                catch (Exception e)
                {
                    // A failing item is dropped from the response together with whatever text it
                    // had already appended.
                    responsetxt = responsetxt.Substring(0, itemStart);
                    System.Diagnostics.Debug.Write("GetResponseXml Error: " + e.Message, "FdtSingleDeviceParameter");
                    System.Diagnostics.Debug.Write("GetResponseXml StackTrace: " + e.StackTrace, "FdtSingleDeviceParameter");
                }
            }
            // The closing tags are always added, so a reply whose items were all dropped is still
            // an empty DtmItemList.
            responsetxt += "</DtmItemList></FDT>";

            return responsetxt;
        }

        /// <summary>
        /// Wrapper function for <see cref="getItems(string)"/> and <see cref="getSelectedItems(string)"/>. This function decides, what method has to be called, identified by xml tags.
        /// </summary>
        /// <param name="itemListXml">FDT:DataExchange</param>
        /// <returns>List of DtmItemListItems objects.</returns>
        public DtmItemListItem[] GetItemsFromRequest(string itemListXml, ref RequestType requestType)
        {
            ArrayList itemList = new ArrayList();
            // Same tag test as ErrorResponse. requestType is set even when parsing fails and the
            // returned array is empty.
            if (itemListXml.IndexOf("<DtmItemSelectionList>") > 0)
            {
                itemList = this.getSelectedItems(itemListXml);
                requestType = RequestType.read;
            }
            else
            {
                itemList = this.getItems(itemListXml);
                requestType = RequestType.write;
            }
            DtmItemListItem[] retItems = new DtmItemListItem[itemList.Count];
            itemList.CopyTo(retItems);
            return retItems;
        }
        /// <summary>
        /// Reads the DtmItemInfo nodes from current xml file and returns a list of the available parameters.
        /// </summary>
        /// <returns>DtmItemListItem[]</returns>
        public DtmItemListItem[] GetItemsFromInfoList()
        {
            ArrayList itemList = new ArrayList();
            // Reads the working document, so the ids and names match the current rebuild. Only
            // fdt:id and fdt:name are copied; Value stays "" and the flags keep their defaults.
            foreach (XmlNode node in itemListDoc.Document.SelectNodes("x:FDT/*/x:DtmItemInfo", itemListDoc.NamespaceManager))
            {
                DtmItemListItem newItem = new DtmItemListItem();

                newItem.Id = node.Attributes.GetNamedItem("fdt:id").Value;
                newItem.Name = node.Attributes.GetNamedItem("fdt:name").Value;

                itemList.Add(newItem);
            }
            DtmItemListItem[] retItems = new DtmItemListItem[itemList.Count];
            itemList.CopyTo(retItems);
            return retItems;
        }

        // Replace <EnumeratorEntry name="$UseSelectionList"/>... by Specific-Functions list
        private bool updateList()
        {
            // Snapshot of the current document, compared at the end to report a change.
            string oldXml = itemListDoc.Document.InnerXml;
            // The reload is needed because labels are overwritten with translated text and the
            // placeholder is renamed. A second pass over an already processed document would
            // translate translated labels and find no placeholder to expand.
            itemListDoc.LoadXml(originalXml);

            foreach (XmlNode node in itemListDoc.Document.SelectNodes("x:FDT/*/x:DtmItemInfo", itemListDoc.NamespaceManager))
            {
                string itemid = node.Attributes.GetNamedItem("fdt:id").Value;
                string itemlabel = node.Attributes.GetNamedItem("label").Value;

                Parameter po = parameterList.Items.GetItemByName(itemid);
                // An empty label attribute falls back to the parameter's LabelId. In either case
                // the key goes through dictionary.Text and the result replaces the attribute.
                if (itemlabel == "" && po != null)
                    itemlabel = (string)po.GetPropertyValue("LabelId", "");
                itemlabel = dictionary.Text(itemlabel);
                node.Attributes.GetNamedItem("label").Value = itemlabel;

                // Replace <EnumeratorEntry name="$UseSelectionList"/>... by Specific-Functions list
                if (node.SelectSingleNode("x:ValueDescription/x:PossibleEnumerations", itemListDoc.NamespaceManager) != null)
                {
                    // Enumerations are expanded only for ids found in parameterList whose
                    // ListFunction returns a SelectionList; otherwise the template entries stay as
                    // written.
                    if (po != null)
                    {
                        ArrayList sl = new ArrayList();
                        object ob = po.GetPropertyValue("ListFunction", context, devData, dictionary, "", 0, null);
                        DtmLibrary.SelectionList sl2 = ob as DtmLibrary.SelectionList;
                        if (sl2 != null)
                        {
                            XmlElement ent = (XmlElement)node.SelectSingleNode("x:ValueDescription/x:PossibleEnumerations/fdt:EnumeratorEntries/fdt:EnumeratorEntry", itemListDoc.NamespaceManager);
                            // Only the first EnumeratorEntry is examined, so the placeholder has
                            // to be that entry.
                            if (ent != null && ent.GetAttribute("name") == "$UseSelectionList")
                            {
                                // The placeholder itself becomes the first list item, and each
                                // further item gets a shallow clone appended to EnumeratorEntries.
                                // For example, a three-item list rewrites the placeholder and
                                // appends two clones. An empty list leaves the placeholder
                                // unchanged.
                                bool first = true;
                                foreach (DtmLibrary.SelctionListItem li in sl2.Items)
                                {
                                    XmlElement ent2;
                                    if (first)
                                        ent2 = ent;
                                    else
                                    {
                                        // CloneNode(false) on an element copies its attributes but
                                        // not its children; index and name are overwritten right
                                        // after.
                                        ent2 = (XmlElement)ent.CloneNode(false);
                                        node.SelectSingleNode("x:ValueDescription/x:PossibleEnumerations/fdt:EnumeratorEntries", itemListDoc.NamespaceManager).AppendChild(ent2);
                                    }
                                    first = false;
                                    ent2.SetAttribute("index", li.NumValue.ToString());
                                    ent2.SetAttribute("name", li.Label);
                                }
                            }
                        }
                    }
                }
            }

            string newXml = itemListDoc.Document.InnerXml;

            // Change is detected by a plain string comparison of the whole document before and
            // after.
            return oldXml != newXml;
        }

        /// <summary>
        /// Searching an element with fdt:id (=id).
        /// </summary>
        /// <param name="id">[Requested parameter index ]</param>
        /// <param name="dataType">Returns XML output fdt:dataType</param>
        /// <param name="writeAccess">Returns XML output fdt:writeAccess</param>
        /// <param name="name">Returns XML output fdt:name</param>
        /// <returns>Returns true, if XMLElement - fdt:DtmItemInfo could be found, otherwise false. </returns>
        public bool GetItemProperties(string id, ref string dataType, ref string writeAccess, ref string name)
        {
            // The ref values are written only when the id is found; on false the caller's values
            // stay as they were.
            FdtXmlElement itemInfo = itemListDoc.SelectSingleElement("x:FDT/*/x:DtmItemInfo[@fdt:id=" + xpathLiteral(id) + "]");
            if (itemInfo == null)
                return false;

            dataType = itemInfo.GetAttribute("fdt:dataType");
            writeAccess = itemInfo.GetAttribute("fdt:writeAccess");
            name = itemInfo.GetAttribute("fdt:name");
            return true;
        }

        /// <summary>
        /// Builds an XPath string literal, so an id or value containing quotes can be used in a
        /// predicate. With no double quote: "abc"; with a double but no single quote: 'a"b'; with
        /// both, the text is split with concat, e.g. a"b'c gives concat("a",'"',"b'c"). Null is
        /// treated as "".
        /// </summary>
        private static string xpathLiteral(string value)
        {
            value = value ?? "";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            return "concat(\"" + value.Replace("\"", "\",'\"',\"") + "\")";
        }

        /// <summary>
        /// Checks the value like range. Incase the given value is not in the range, return will be false.
        /// </summary>
        /// <param name="it">Returns cheangeit from false to true, if the value is not valid.</param>
        /// <returns> Returns true, if the value is valid, otherwise false. </returns>
        public bool CheckValue(DtmItemListItem it)
        {
            bool retVal = true;
            string dataType;
            // An id not in the template marks the item UnknownItem and not writable; no
            // ErrorDescription is set here.
            FdtXmlElement itemInfo = itemListDoc.SelectSingleElement("x:FDT/*/x:DtmItemInfo[@fdt:id=" + xpathLiteral(it.Id) + "]");
            if (itemInfo == null)
            {
                it.ValidWriteValue = false;
                it.UnknownItem = true;
                return false;
            }
            dataType = itemInfo.GetAttribute("fdt:dataType");
            switch (dataType)
            {
                case "float":
                    try
                    {
                        // float.Parse follows the current culture, so whether "1.5" or "1,5" is
                        // accepted depends on it. The parsed number is not compared with any
                        // limit.
                        float f = float.Parse(it.Value);
                    }
                    catch
                    {
                        it.ValidWriteValue = false;
                        it.InvalidValue = true;
                        it.ErrorDescription = dictionary.Text("8057");	// Invalid parameter
                        retVal = false;
                    }
                    break;
                case "byte":
                case "int":
                case "unsigned":
                case "enumerator":
                    try
                    {
                        // All four types are tested with int.Parse alike, so decimals such as
                        // "2.0" and values beyond Int32 such as "3000000000" are rejected.
                        int i = int.Parse(it.Value);
                    }
                    catch
                    {
                        it.ValidWriteValue = false;
                        it.InvalidValue = true;
                        it.ErrorDescription = dictionary.Text("8057");
                        retVal = false;
                    }
                    break;
                default:
                    // Other types are not parsed. This sets ValidWriteValue to true but does not
                    // clear any error flags already set on the item.
                    it.ValidWriteValue = true;
                    break;
            }
            // When the template lists enumerator entries, the value must match one entry's index
            // attribute as text, so "01" does not match index "1". This check also runs after a
            // failed parse, and then text "22" replaces the "8057" description.
            if (itemInfo.SelectSingleElement("x:ValueDescription/x:PossibleEnumerations/fdt:EnumeratorEntries") != null)
            {
                FdtXmlElement enumEntry = itemInfo.SelectSingleElement("x:ValueDescription/x:PossibleEnumerations/fdt:EnumeratorEntries/fdt:EnumeratorEntry[@index=" + xpathLiteral(it.Value) + "]");
                if (enumEntry == null)
                {
                    it.ErrorDescription = dictionary.Text("22");	 // value not allowed
                    it.ValidWriteValue = false;
                    it.InvalidValue = true;
                    retVal = false;
                }
            }
            return retVal;
        }

    }
}
