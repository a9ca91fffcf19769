/*
 * Renders a device's event history into documentation XML: a lastUpdate parameter, then a
 * Parameter page holding one six-column table. Each method walks the history once, turns every
 * status or parameter event into six texts, and inserts them at a shared position in parallel
 * lists. A second pass then writes row i of every list as one cell per column. The two methods
 * differ only in which function set formats the texts. Both read devData, context, dictionary and
 * paramList from the SpecialPages instance.
 */
using System;
using System.Drawing.Imaging;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public partial class SpecialPages
    {
        private static int Id=0;
        /// <summary>
        /// Shared by both methods: a P3 call followed by a ProTrac call names its pages
        /// ErrorOverview0 and ErrorOverview1.
        /// </summary>
        private static int iErrorOverviewCounter=0;

        /// <summary>
        /// Builds the event history table for a device using whichever function set the context
        /// namespace selects. Status and parameter events share one table, newest first. A
        /// "lastUpdate" parameter is always added before the table, with "--" when LastUpdate is
        /// zero.
        /// </summary>
        protected void GenerateEventOverviewP3 (EventHistory evh, string tableHeadline, SXmlElement parentPage)
        {
            // The label comes from the same dictionary key in both branches; only the value
            // differs.
            if (evh.LastUpdate!=0)
                AddParameter ("lastUpdate", dictionary.Text ("userA_sId_340"), evh.LastUpdateString, parentPage);
            else
                AddParameter ("lastUpdate", dictionary.Text ("userA_sId_340"), "--", parentPage);

            // The page is itself a Parameter element; its Name is the only name that differs
            // between overviews, since the table inside is always called EchoDataTable.
            SXmlElement page=new SXmlElement("Parameter");
            // The static counter gives each overview page a distinct name across every call and
            // instance. It is never reset, so names keep climbing for the life of the process.
            Documentation.AddAttribute ("Name", "ErrorOverview" + (iErrorOverviewCounter++).ToString(), page);
            Documentation.AddAttribute ("Text", tableHeadline, page);
            // bool.ToString gives "True", so the flag attributes hold that text.
            Documentation.AddAttribute ("Visible", true.ToString(), page);
            Documentation.AddAttribute ("Synchronized", true.ToString(), page);
            SXmlElement table=new SXmlElement ("Table");
            Documentation.AddAttribute ("Name", "EchoDataTable", table);
            Documentation.AddAttribute ("Visible", true.ToString(), table);

            // Each column's Name is fixed and its header text comes from the dictionary; cells are
            // attached under these elements later, one per row.
            SXmlElement column1=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "StatusId", column1);
            Documentation.AddAttribute ("Text", dictionary.Text ("3606"), column1);
            SXmlElement column2=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "DateTime", column2);
            Documentation.AddAttribute ("Text", dictionary.Text ("userB_sId_137"), column2);
            // The cells of this column are named with the prefix Zust, not Zustand.
            SXmlElement column3=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "Zustand", column3);
            Documentation.AddAttribute ("Text", dictionary.Text ("3854"), column3);
            SXmlElement column4=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "EventType", column4);
            Documentation.AddAttribute ("Text", dictionary.Text ("6435"), column4);
            SXmlElement column5=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "EventDescr", column5);
            Documentation.AddAttribute ("Text", dictionary.Text ("userC_sId_181"), column5);
            SXmlElement column6=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "StatusExt", column6);
            Documentation.AddAttribute ("Text", dictionary.Text ("userB_sId_434"), column6);

            // The function set is resolved from the context namespace, so status texts and
            // parameter labels follow the device family. Parameter labels and values are only
            // filled for P3Functions and ProTracFunctions.
            DtmMethodsBase fnc;
            fnc=DtmMethodsBase.GetFunctionsByNamespace (context.FunctionNameSpace);
            // One argument object is built here and passed to every lookup in the loop.
            DtmMethodArgument _arg=new DtmMethodArgument (devData, context, dictionary, 0, paramList);

            // These start empty and are reloaded only when the context names a device type or
            // family. Without those, the lookups run against empty tables.
            Transactions Trans=new Transactions ();
            UnitList unitList=new UnitList (3);
            EventListLabels labelList=new EventListLabels ();
            SelectionLists enumList=new SelectionLists ();
            // An empty DeviceTypeId keeps the empty transaction list; an empty DtmFamily keeps
            // both the empty label list and the empty enum list.
            if (context.DeviceTypeId!="")
                Trans=Runtime.VariableHandling.LoadTransactionData (context.DeviceTypeId, context);
            if (context.DtmFamily!="")
            {
                labelList=Runtime.VariableHandling.LoadEventListLabels (context);
                enumList=Runtime.VariableHandling.LoadEventListEnums (context);
            }
            
            // These seven lists run in parallel: every insert goes to the same index in all of
            // them, so row i reads the same slot everywhere. Adding a column means inserting at
            // that same pos too.
            ArrayList statusIds=new ArrayList();
            ArrayList dateTimes=new ArrayList();
            ArrayList zustaende=new ArrayList();
            ArrayList eventTypes=new ArrayList();
            ArrayList eventDescrs=new ArrayList();
            ArrayList statusExts=new ArrayList();
            ArrayList times=new ArrayList();
            // Events are visited in stored order, and sorting happens through the insert position,
            // not afterwards. With an empty history nothing is inserted, and the table still
            // appears with its six headers and no cells.
            for (int i=0; i<evh.Count; i++)
            {
                string statusId;
                // "OK" stays as the status when the device NAMUR text is empty.
                statusId="OK";
                if (evh[i] is EventHistoryStatusItem)
                {
                    EventHistoryStatusItem item=evh[i] as EventHistoryStatusItem;
                    string namurText;
                    // The status column uses the device's NAMUR value, while the event type column
                    // uses the event's own NAMUR value.
                    namurText=fnc.NamurStatusText (_arg, item.DeviceNamur.ToString());
                    if (namurText!="")
                        statusId=namurText;
                    string eventType;
                    // The event code and the event NAMUR value are both passed as text.
                    eventType=fnc.GetStatusId (_arg, item.EventZalvarenCode.ToString(), item.EventNamur.ToString());
                    string eventNamurText;
                    eventNamurText=fnc.NamurStatusText (_arg, item.EventNamur.ToString());
                    // Example: status id "F123" with NAMUR text "Failure" gives "F123 (Failure)".
                    // With an empty NAMUR text only the id is shown.
                    if (eventNamurText!="")
                        eventType=eventType+" ("+eventNamurText+")";
                    // Insertion sort, newest first. pos is the first slot holding an older time,
                    // or the end if none is older. Equal times go after existing ones, so ties
                    // keep their input order. Example: times [10:05, 10:00] plus 10:03 gives pos
                    // 1. The scan is quadratic in the event count.
                    int pos=times.Count;
                    for (int k=0; k<times.Count; k++)
                        if ((DateTime)times[k]<item.EventDateTime)
                        {
                            pos=k;
                            break;
                        }
                    times.Insert (pos, item.EventDateTime);
                    statusIds.Insert (pos, statusId);
                    dateTimes.Insert (pos, item.EventDateTimeString);
                    // The state text comes from the item itself here; parameter events use one
                    // fixed text instead.
                    zustaende.Insert (pos, item.EventTypeString(_arg));
                    eventTypes.Insert (pos, eventType);
                    // The description is looked up from the event code, while the last column
                    // holds the service value as plain number text.
                    eventDescrs.Insert (pos, fnc.GetStatusText (_arg, item.EventZalvarenCode.ToString()));
                    statusExts.Insert (pos, item.EventZalvarenService.ToString());
                }
                // This is a separate if, not an else. An item that is neither type adds no row.
                if (evh[i] is EventHistoryParameterItem)
                {
                    EventHistoryParameterItem item=evh[i] as EventHistoryParameterItem;
                    // The status id is overwritten here, so the "OK" default never reaches a
                    // parameter event row.
                    statusId=dictionary.Text ("userB_sId_30");
                    string zustand=dictionary.Text ("userB_sId_487");
                    string eventType;
                    eventType="";
                    // Several bus ids share one text; any unlisted id falls back to the default
                    // text.
                    switch (item.BusId)
                    {
                        case 1:
                        case 6:
                            eventType=dictionary.Text ("userB_sId_484");
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 10:
                            eventType=dictionary.Text ("userB_sId_483");
                            break;
                        case 5:
                            eventType=dictionary.Text ("userB_sId_485");
                            break;
                        case 11:
                            eventType=dictionary.Text ("userB_sId_486");
                            break;
                        default:
                            eventType=dictionary.Text ("4709");
                            break;
                    }
                    string eventDescr;
                    eventDescr="";
                    string statusExt;
                    statusExt="";
                    // Any other function set leaves the description and value empty.
                    if (fnc is P3Functions)
                    {
                        // P3 labels take Index and SubIndex, both cast to int.
                        eventDescr=(fnc as P3Functions).GetEventListParameterLabel (_arg, (int)item.Index, 
                            (int)item.SubIndex, Trans, labelList);
                        // The value text is built from the whole item with the same lookup tables,
                        // plus the unit list.
                        statusExt=(fnc as P3Functions).GetEventListParameterValue (_arg, item, Trans, 
                            labelList, enumList, unitList);
                    }
                    else if (fnc is ProTracFunctions)
                    {
                        eventDescr=(fnc as ProTracFunctions).GetEventListParameterLabel (_arg, (int)item.Index, 
                            item.Vvo2Index, Trans, labelList);
                        statusExt=(fnc as ProTracFunctions).GetEventListParameterValue (_arg, item, Trans, 
                            labelList, enumList, unitList);
                    }
                    // Same newest-first insert as for status events, so both kinds interleave by
                    // time in one order. Example: a parameter event at 10:02 lands between status
                    // events at 10:05 and 10:00.
                    int pos=times.Count;
                    for (int k=0; k<times.Count; k++)
                        if ((DateTime)times[k]<item.EventDateTime)
                        {
                            pos=k;
                            break;
                        }
                    times.Insert (pos, item.EventDateTime);
                    statusIds.Insert (pos, statusId);
                    dateTimes.Insert (pos, item.EventDateTimeString);
                    zustaende.Insert (pos, zustand);
                    eventTypes.Insert (pos, eventType);
                    eventDescrs.Insert (pos, eventDescr);
                    statusExts.Insert (pos, statusExt);
                }
            }
            // Rows are numbered from 1. The cell names StatusId1, DateTime1 and so on match one
            // row across all six columns.
            for (int i=0; i<times.Count; i++)
            {
                // The cell Name suffix and its Text are both i+1, so the Text shows the row number
                // and cells of one row line up by suffix across all columns.
                SXmlElement parameter;
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "StatusId"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                // Every list except times holds strings, so these casts hold for all rows.
                Documentation.AddAttribute ("Value", (string)statusIds[i], parameter);
                column1.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "DateTime"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)dateTimes[i], parameter);
                column2.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "Zust"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)zustaende[i], parameter);
                column3.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "EventType"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)eventTypes[i], parameter);
                column4.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "EventDescr"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)eventDescrs[i], parameter);
                column5.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "StatusExt"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)statusExts[i], parameter);
                column6.AddElement (parameter);
            }

            // Columns are added only after they are filled, and in this order, which fixes the
            // order they are shown in.
            table.AddElement (column1);
            table.AddElement (column2);
            table.AddElement (column3);
            table.AddElement (column4);
            table.AddElement (column5);
            table.AddElement (column6);
            // The page is attached to parentPage last, so it follows the lastUpdate parameter
            // added at the start.
            page.AddElement (table);
            parentPage.AddElement (page);
        }

        /// <summary>
        /// Same table as the P3 version, but always uses ProTracFunctions whatever the context
        /// namespace says. It shares the static page counter with the P3 version.
        /// </summary>
        protected void GenerateEventOverviewProTrac (EventHistory evh, string tableHeadline, SXmlElement parentPage)
        {
            // Same lastUpdate handling as the P3 version, under the same dictionary key.
            if (evh.LastUpdate!=0)
                AddParameter ("lastUpdate", dictionary.Text ("userA_sId_340"), evh.LastUpdateString, parentPage);
            else
                AddParameter ("lastUpdate", dictionary.Text ("userA_sId_340"), "--", parentPage);

            SXmlElement page=new SXmlElement("Parameter");
            // Draws from the same counter as the P3 version, so pages of both kinds share one
            // numbering sequence.
            Documentation.AddAttribute ("Name", "ErrorOverview" + (iErrorOverviewCounter++).ToString(), page);
            Documentation.AddAttribute ("Text", tableHeadline, page);
            Documentation.AddAttribute ("Visible", true.ToString(), page);
            Documentation.AddAttribute ("Synchronized", true.ToString(), page);
            // Table and column names match the P3 version, so both methods produce the same
            // layout.
            SXmlElement table=new SXmlElement ("Table");
            Documentation.AddAttribute ("Name", "EchoDataTable", table);
            Documentation.AddAttribute ("Visible", true.ToString(), table);

            SXmlElement column1=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "StatusId", column1);
            Documentation.AddAttribute ("Text", dictionary.Text ("3606"), column1);
            SXmlElement column2=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "DateTime", column2);
            Documentation.AddAttribute ("Text", dictionary.Text ("userB_sId_137"), column2);
            SXmlElement column3=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "Zustand", column3);
            Documentation.AddAttribute ("Text", dictionary.Text ("3854"), column3);
            SXmlElement column4=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "EventType", column4);
            Documentation.AddAttribute ("Text", dictionary.Text ("6435"), column4);
            SXmlElement column5=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "EventDescr", column5);
            Documentation.AddAttribute ("Text", dictionary.Text ("userC_sId_181"), column5);
            SXmlElement column6=new SXmlElement ("Column");
            Documentation.AddAttribute ("Name", "StatusExt", column6);
            Documentation.AddAttribute ("Text", dictionary.Text ("userB_sId_434"), column6);

            ProTracFunctions fnc;
            // A fresh instance is created on each call; context.FunctionNameSpace is not
            // consulted.
            fnc=new ProTracFunctions ();
            DtmMethodArgument _arg=new DtmMethodArgument (devData, context, dictionary, 0, paramList);

            // Loaded under the same conditions as in the P3 version, so missing ids again leave
            // empty tables.
            Transactions Trans=new Transactions ();
            UnitList unitList=new UnitList (3);
            EventListLabels labelList=new EventListLabels ();
            SelectionLists enumList=new SelectionLists ();
            if (context.DeviceTypeId!="")
                Trans=Runtime.VariableHandling.LoadTransactionData (context.DeviceTypeId, context);
            if (context.DtmFamily!="")
            {
                labelList=Runtime.VariableHandling.LoadEventListLabels (context);
                enumList=Runtime.VariableHandling.LoadEventListEnums (context);
            }

            // Parallel lists as in the P3 version: every insert uses one pos across all seven.
            ArrayList statusIds=new ArrayList();
            ArrayList dateTimes=new ArrayList();
            ArrayList zustaende=new ArrayList();
            ArrayList eventTypes=new ArrayList();
            ArrayList eventDescrs=new ArrayList();
            ArrayList statusExts=new ArrayList();
            ArrayList times=new ArrayList();
            for (int i=0; i<evh.Count; i++)
            {
                string statusId;
                // Stays "OK" unless the device NAMUR text turns out non-empty.
                statusId="OK";
                if (evh[i] is EventHistoryStatusItem)
                {
                    EventHistoryStatusItem item=evh[i] as EventHistoryStatusItem;
                    string namurText;
                    namurText=fnc.NamurStatusText (_arg, item.DeviceNamur.ToString());
                    if (namurText!="")
                        statusId=namurText;
                    string eventType;
                    eventType=fnc.GetStatusId (_arg, item.EventZalvarenCode.ToString(), item.EventNamur.ToString());
                    string eventNamurText;
                    eventNamurText=fnc.NamurStatusText (_arg, item.EventNamur.ToString());
                    // With an empty event NAMUR text, the id stands alone in the event type
                    // column.
                    if (eventNamurText!="")
                        eventType=eventType+" ("+eventNamurText+")";
                    // Newest-first insertion, the same as in the P3 version. Ties keep their input
                    // order.
                    int pos=times.Count;
                    for (int k=0; k<times.Count; k++)
                        if ((DateTime)times[k]<item.EventDateTime)
                        {
                            pos=k;
                            break;
                        }
                    times.Insert (pos, item.EventDateTime);
                    statusIds.Insert (pos, statusId);
                    dateTimes.Insert (pos, item.EventDateTimeString);
                    // The state text comes from the item, as in the P3 version.
                    zustaende.Insert (pos, item.EventTypeString(_arg));
                    eventTypes.Insert (pos, eventType);
                    eventDescrs.Insert (pos, fnc.GetStatusText (_arg, item.EventZalvarenCode.ToString()));
                    statusExts.Insert (pos, item.EventZalvarenService.ToString());
                }
                // A separate test, as in the P3 version, so an item of neither type adds no row.
                if (evh[i] is EventHistoryParameterItem)
                {
                    EventHistoryParameterItem item=evh[i] as EventHistoryParameterItem;
                    // Overrides the "OK" default for every parameter event row.
                    statusId=dictionary.Text ("userB_sId_30");
                    string zustand=dictionary.Text ("userB_sId_487");
                    string eventType;
                    eventType="";
                    // Same bus id mapping as the P3 version; unlisted ids take the default text.
                    switch (item.BusId)
                    {
                        case 1:
                        case 6:
                            eventType=dictionary.Text ("userB_sId_484");
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 10:
                            eventType=dictionary.Text ("userB_sId_483");
                            break;
                        case 5:
                            eventType=dictionary.Text ("userB_sId_485");
                            break;
                        case 11:
                            eventType=dictionary.Text ("userB_sId_486");
                            break;
                        default:
                            eventType=dictionary.Text ("4709");
                            break;
                    }
                    string eventDescr;
                    // Parameter labels here use Vvo2Index, not SubIndex.
                    eventDescr=fnc.GetEventListParameterLabel (_arg, (int)item.Index, 
                        item.Vvo2Index, Trans, labelList);
                    string statusExt;
                    // Unlike the P3 version, label and value are always looked up, since there is
                    // no function-set check.
                    statusExt=fnc.GetEventListParameterValue (_arg, item, Trans, 
                        labelList, enumList, unitList);

                    // Newest first; an equal time goes after the existing entries, so ties keep
                    // their input order.
                    int pos=times.Count;
                    for (int k=0; k<times.Count; k++)
                        if ((DateTime)times[k]<item.EventDateTime)
                        {
                            pos=k;
                            break;
                        }
                    times.Insert (pos, item.EventDateTime);
                    statusIds.Insert (pos, statusId);
                    dateTimes.Insert (pos, item.EventDateTimeString);
                    zustaende.Insert (pos, zustand);
                    eventTypes.Insert (pos, eventType);
                    eventDescrs.Insert (pos, eventDescr);
                    statusExts.Insert (pos, statusExt);
                }
            }
            // Emits rows 1 to n exactly as the P3 version does, cell prefixes included.
            for (int i=0; i<times.Count; i++)
            {
                SXmlElement parameter;
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "StatusId"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)statusIds[i], parameter);
                column1.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "DateTime"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)dateTimes[i], parameter);
                column2.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "Zust"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)zustaende[i], parameter);
                column3.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "EventType"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)eventTypes[i], parameter);
                column4.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "EventDescr"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)eventDescrs[i], parameter);
                column5.AddElement (parameter);
                parameter=new SXmlElement ("Parameter");
                Documentation.AddAttribute ("Name", "StatusExt"+(i+1).ToString(), parameter);
                Documentation.AddAttribute ("Text", (i+1).ToString(), parameter);
                Documentation.AddAttribute ("Value", (string)statusExts[i], parameter);
                column6.AddElement (parameter);
            }

            // This order fixes the order in which the columns are shown.
            table.AddElement (column1);
            table.AddElement (column2);
            table.AddElement (column3);
            table.AddElement (column4);
            table.AddElement (column5);
            table.AddElement (column6);
            page.AddElement (table);
            // The page goes into parentPage last, after the lastUpdate parameter.
            parentPage.AddElement (page);
        }
    }
}
