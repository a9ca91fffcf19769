/*
 * Device variables, diagnosis values and measured values are turned into an intermediate XML of
 * Page, Parameter, Table, Column and Image elements, and that XML is then read into the Navigation
 * tree kept in nav. The constructors get this XML from BuildTree. The measured-value, diagnosis
 * and configuration generators build it here with SXmlElement, and the special-page methods get it
 * from SpecialPages. Before any of them runs, VariablesAccess must hold the same variables,
 * parameters, context and dictionary as the fields, because cover rows, labels and values are read
 * through it. Once nav is filled, WriteDocumenation serializes it for the viewer process that
 * StartViewer launches, and GetDocumentation maps it onto FDT DocumentVariables. Most steps catch
 * and trace their own exceptions, so a failure usually leaves a shorter tree and gives the caller
 * no error.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System.Diagnostics;
using System.Drawing;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    /// <summary>
    /// Collects device data, navigation pages and pictures into a Navigation tree, then hands it
    /// out as viewer XML or as FDT documentation XML. Every public generator replaces the tree, so
    /// only the output of the last call is written.
    /// </summary>
    public class Documentation
    {
        /// <summary>
        /// Supplies the platform, device type id, DTM and viewer paths, language, vendor names and
        /// the function namespace that selects the device-specific method set. Every generator, the
        /// cover builder and GetDocumentation read it, so it must be set by a constructor or SetEnv
        /// before any of them is called.
        /// </summary>
        private DtmContext context;
        /// <summary>
        /// Instance variables that are read directly with GetVariable in several places, next to
        /// the values read through the static VariablesAccess, which was given the same object.
        /// Both routes therefore see one data set as long as nobody calls VariablesAccess.SetEnv
        /// with other data in between.
        /// </summary>
        private InstanceVariables devData;
        /// <summary>
        /// Dictionary for every caption, label and fallback text. Text ids are resolved when a
        /// generator runs, not when the instance is built, so the output language follows the
        /// dictionary that is stored at that moment.
        /// </summary>
        private TextProvider dictionary;
        /// <summary>
        /// Read only by GetDocumentation, for the classification id, the descriptor, the name and
        /// the vendor of the FDT header. The generators that take a deviceInfo argument overwrite
        /// it, so the header describes the device of the last such call.
        /// </summary>
        private VvoDeviceTypeInfo deviceInfo;
        /// <summary>
        /// Parameter definitions. They supply labels through LabelId, unit codes, the list function
        /// behind selection values, and the check that decides whether an item gets a row at all.
        /// The same list also goes into every DtmMethodArgument built in this class.
        /// </summary>
        private Parameters parList;
        /// <summary>
        /// Only forwarded to BuildTree in the constructors and to SpecialPages in SetEnv; no other
        /// method here reads it.
        /// </summary>
        private Transactions transactionsList;
        /// <summary>
        /// The tree produced by the most recent generator. It stays null until a generator runs.
        /// WriteDocumenation and GetDocumentation work on whatever it holds when they are called,
        /// so the order of calls decides what is written.
        /// </summary>
        private Navigation nav;

        #region Constructor
        /// <summary>
        /// Constructor with the following parameters:
        /// </summary>
        /// <param name="deviceInfo">Device info</param>
        /// <param name="devData">instance variables</param>
        /// <param name="parList">Parameter list</param>
        /// <param name="transactionsList"></param>
        /// <param name="context">Context of the Dtm</param>
        /// <param name="dictionary">Text dictionary</param>
        public Documentation(VvoDeviceTypeInfo deviceInfo, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
        {
            // The fields are stored before anything is built, so later calls on the same instance,
            // such as GetDocumentation or the diagnosis and configuration generators, reuse this
            // context, dictionary and variable set without taking them again.
            this.devData = devData;
            this.context = context;
            this.dictionary = dictionary;
            this.parList = parList;
            this.transactionsList = transactionsList;
            // The caller's device type info is kept as given. GetDocumentation then fills the FDT
            // header with its classification, name, vendor and descriptor text instead of the
            // defaults that the variants without device info leave.
            this.deviceInfo = deviceInfo;

            // The static accessor must be set before the tree is built, because later lookups
            // through VariablesAccess read this environment.
            VariablesAccess.SetEnv(devData, parList, context, dictionary);

            // The child list variant below differs only in passing sChildList to BuildXmlTree.
            FdtXmlDocument fContext = BuildTree.BuildXmlTree(devData, parList, transactionsList, context, dictionary);

            // Generation runs inside the constructor, so a constructed instance is already ready
            // to be written or viewed.
            GenerateDocumentation(fContext);
        }

        /// <summary>
        /// Constructor with the following parameters:
        /// </summary>
        /// <param name="deviceInfo">Device info</param>
        /// <param name="devData">instance variables</param>
        /// <param name="parList">Parameter list</param>
        /// <param name="transactionsList"></param>
        /// <param name="context">Context of the Dtm</param>
        /// <param name="dictionary">Text dictionary</param>
        public Documentation(VvoDeviceTypeInfo deviceInfo, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary, string sChildList)
        {
            // Same order as the constructor above: fields first, then the static environment, then
            // the tree. sChildList is only forwarded to BuildXmlTree and is not kept, so later
            // calls cannot rebuild the same child selection.
            this.devData = devData;
            this.context = context;
            this.dictionary = dictionary;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.deviceInfo = deviceInfo;

            // SetEnv runs before BuildXmlTree here as well, so any lookup through VariablesAccess
            // during tree building already sees this device's variables and dictionary.
            VariablesAccess.SetEnv(devData, parList, context, dictionary);

            // The FdtXmlDocument returned here is consumed at once by GenerateDocumentation and is
            // not stored. To rebuild the tree, build a new instance or call a generator again.
            FdtXmlDocument fContext = BuildTree.BuildXmlTree(devData, parList, transactionsList, context, dictionary, sChildList);

            GenerateDocumentation(fContext);
        }

        /// <summary>
        /// Constructor with the following parameters:
        /// </summary>
        /// <param name="devData">instance variables</param>
        /// <param name="parList">Parameter list</param>
        /// <param name="context">Context of the Dtm</param>
        /// <param name="dictionary">Text dictionary</param>
        public Documentation(InstanceVariables devData, Parameters parList, Transactions transactionList, DtmContext context, TextProvider dictionary)
        {
            // Variant without device type info from the caller. The transaction list is stored
            // like in the other constructors, and deviceInfo is built from the context alone
            // further down.
            this.devData = devData;
            this.context = context;
            this.dictionary = dictionary;
            this.parList = parList;
            this.transactionsList = transactionList;
            // Without device type info from the caller, only SubDeviceType is filled from the
            // context; the other fields stay at their defaults and appear like that in
            // GetDocumentation.
            deviceInfo = new VvoDeviceTypeInfo();

            VariablesAccess.SetEnv(devData, parList, context, dictionary);

            deviceInfo.SubDeviceType = context.DeviceTypeId;

            FdtXmlDocument fContext = BuildTree.BuildXmlTree(devData, parList, transactionsList, context, dictionary);

            GenerateDocumentation(fContext);
        }

        /// <summary>
        /// Constructor with the following parameters:
        /// </summary>
        /// <param name="devData">instance variables</param>
        /// <param name="parList">Parameter list</param>
        /// <param name="context">Context of the Dtm</param>
        /// <param name="dictionary">Text dictionary</param>
        public Documentation(InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary, string sChildList)
        {
            // Combines the child list of the second constructor with the context-only device info
            // of the third. Tree building and generation follow the same order as there.
            this.devData = devData;
            this.context = context;
            this.dictionary = dictionary;
            this.parList = parList;
            this.transactionsList = transactionsList;
            deviceInfo = new VvoDeviceTypeInfo();

            VariablesAccess.SetEnv(devData, parList, context, dictionary);

            deviceInfo.SubDeviceType = context.DeviceTypeId;

            FdtXmlDocument fContext = BuildTree.BuildXmlTree(devData, parList, transactionsList, context, dictionary, sChildList);

            GenerateDocumentation(fContext);
        }

        /// <summary>
        /// Constructor with no parameters
        /// </summary>
        public Documentation()
        {

        }

        #endregion

        #region SetEnv
        /// <summary>
        /// Prepares an instance made with the parameterless constructor for the special-page
        /// methods. transactionsList is not set here, so SpecialPages gets whatever the field
        /// already holds, which is null on a fresh instance.
        /// </summary>
        public void SetEnv(InstanceVariables devData, Parameters parList, DtmContext context, TextProvider dictionary)
        {
            // Stores the environment but builds no tree. nav keeps its current state, which is
            // null on a fresh instance, until one of the special-page methods or a generator
            // replaces it.
            this.devData = devData;
            this.context = context;
            this.dictionary = dictionary;
            this.parList = parList;
            deviceInfo = new VvoDeviceTypeInfo();

            // Both static environments get the same objects, so the page builders in SpecialPages
            // and the cover lookups in this class read one data set. Calling SetEnv again with
            // other data changes what both of them see.
            VariablesAccess.SetEnv(devData, parList, context, dictionary);
            SpecialPages.SetEnv(devData, parList, transactionsList, context, dictionary);

            // SubDeviceType is copied from the context, so that deviceInfo matches the connected
            // device if GetDocumentation is called after a special page.
            deviceInfo.SubDeviceType = context.DeviceTypeId;
        }
        #endregion

        #region Special Documentation Methods
        /// <summary>
        /// Each special-page method builds one page through SpecialPages, wraps it as an
        /// FdtXmlDocument and replaces the current tree. SetEnv must run first, because the cover
        /// data reads the context and the dictionary.
        /// </summary>
        public void Echocurve(Bitmap img, string Date, string FileName, string ShotNr, string[,] Echodata, string[,] StoerEchodata, string Note, PrintDetails details)
        {
            // SpecialPages returns the page as an SXmlElement. Its XML text is parsed again into
            // an FdtXmlDocument because GenerateSpecialDocumentation and the readers below work on
            // FdtXmlElement, not on SXmlElement.
            SXmlElement root = SpecialPages.SingleEchoCurve(img, Date, FileName, ShotNr, Echodata, StoerEchodata, Note);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            // The print details fill the cover rows in place of instance variables. nav is
            // replaced, so any tree built earlier on this instance is gone after this call.
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// Device trend page. The two string tables go to the page builder unchanged, and the
        /// result takes the same parse-and-replace path as the echo curve, ending in a fresh nav
        /// with the details cover.
        /// </summary>
        public void DeviceTrend(Bitmap bmp, string date, string filename, string[,] sRecMode, string[,] sStartStop, PrintDetails details)
        {
            SXmlElement root = SpecialPages.SingleDeviceTrend(bmp, date, filename, sRecMode, sStartStop);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// DTM trend page built from the picture, date and file name only. No extra tables are
        /// passed, so any tabular content has to come from the page builder itself.
        /// </summary>
        public void DtmTrend(Bitmap bmp, string date, string filename, PrintDetails details)
        {
            SXmlElement root = SpecialPages.SingleDtmTrend(bmp, date, filename);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// sMeasValueName is passed to the page builder next to the picture. The cover again comes
        /// from details, not from the instance variables.
        /// </summary>
        public void MeasValue(Bitmap bmp, string date, string filename, PrintDetails details, string sMeasValueName)
        {
            SXmlElement root = SpecialPages.SingleMeasValues(bmp, date, filename, sMeasValueName);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// Event overview in the P3 layout. The event history and the selection string go to the
        /// builder, which decides which events appear. The resulting pages are all filed at the top
        /// level, because the special path passes no root page.
        /// </summary>
        public void EventOverviewP3(EventHistory evh, string selection, PrintDetails details)
        {
            SXmlElement root = SpecialPages.SingleEventOverviewP3(evh, selection);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// Same flow as the P3 overview, but built by the proTrac variant of the page builder from
        /// the same kind of event history and selection.
        /// </summary>
        public void EventOverviewProTrac(EventHistory evh, string selection, PrintDetails details)
        {
            SXmlElement root = SpecialPages.SingleEventOverviewProTrac(evh, selection);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// Takes the same inputs as Echocurve and uses the same builder. Only the caption text id
        /// handed to the builder differs, so the two pages differ in title only.
        /// </summary>
        public void ComparisonEchocurve(Bitmap img, string Date, string FileName, string ShotNr, string[,] Echodata,
                                        string[,] StoerEchodata, string Note, PrintDetails details)
        {
            // The extra text id only sets a different page caption; the data is the same as for a
            // single echo curve.
            SXmlElement root = SpecialPages.SingleEchoCurve(img, Date, FileName, ShotNr, Echodata, StoerEchodata, Note, "dev1_sId_134");
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// Echo curve from storage. The builder, data and cover handling are the same as for
        /// Echocurve, with a separate caption text id as the last argument.
        /// </summary>
        public void EchocurveStorage(Bitmap img, string Date, string FileName, string ShotNr, string[,] Echodata,
                                     string[,] StoerEchodata, string Note, PrintDetails details)
        {
            SXmlElement root = SpecialPages.SingleEchoCurve(img, Date, FileName, ShotNr, Echodata,
                                                            StoerEchodata, Note, "dev2_sId_447");
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// The comparison data arrives as an XmlDocument and is turned into a page by SpecialPages.
        /// This class reads only the Page and Parameter structure of the result.
        /// </summary>
        public void ExportDataCompare(XmlDocument docCompare, PrintDetails details)
        {
            SXmlElement root = SpecialPages.SingleExportDataCompare(docCompare);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }

        /// <summary>
        /// The curve definition, volume unit, number format and factor go to the tank page builder
        /// together. Volume scaling and formatting happen there; this method only wraps the result
        /// and replaces the tree.
        /// </summary>
        public void TankDefinition(LinCurveDefinition tank, string sVolUnit, string sVolFormat, double dVolFactor, PrintDetails details)
        {
            SXmlElement root = SpecialPages.SingleTankDefinition(tank, sVolUnit, sVolFormat, dVolFactor);
            FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
            GenerateSpecialDocumentation(xmlTree, details);
        }
        #endregion

        #region GenerateDocumentation
        /// <summary>
        /// Generation of the FDT Compact documentation based Xml data.
        /// </summary>
        /// <param name="xmlTree">Xml data</param>
        public void GenerateDocumentation(FdtXmlDocument xmlTree)
        {
            // Everything below runs in one try block. An exception in the cover, in the P3 page or
            // in reading the tree stops the rest and leaves nav partly filled, with what was added
            // before the failure.
            try
            {
                // A new Navigation is created per call; pages from earlier calls are dropped.
                nav = new Navigation();

                // Cover data comes first so that DeviceData is filled before any page is added.
                WriteDeviceDataForCover();

                // Only P3 devices get a separate device data page, and it is placed before the
                // parameter root so that it comes first in the navigation.
                if (context.Plattform == "P3")
                    GenerateP3DeviceDataPage();

                // The standard parameter root is added after the cover data and after the optional
                // P3 device data page, so it follows them in nav.Items. ReadTreenodes files most
                // pages under it.
                NavPage npRoot = new NavPage();
                npRoot.Name = "Standardparameter";
                // The shown caption comes from the dictionary, while Name stays the fixed key
                // Standardparameter, so a lookup by name works in every language.
                npRoot.Text = dictionary.Text("1500");
                nav.Items.Add(npRoot);

                // The Page elements are read from the root element. ReadTreenodes files each one
                // under npRoot, groups it, drops it or puts it at the top level according to its
                // page name.
                FdtXmlElement root1 = xmlTree.SelectSingleElement("root");
                // A document without a "root" element gives a tree with the cover and an empty
                // standard parameter page, not an exception.
                if (root1 != null)
                    ReadTreenodes(root1, npRoot);
            }
            catch (Exception exp)
            {
                // Only the message is traced. The caller gets no sign of the failure, and nav
                // keeps whatever was added before the exception.
                Trace.WriteLine("x GenerateDocumentation Error: " + exp.Message, "Documentation");
                string exp1 = exp.Message;
            }
        }

        /// <summary>
        /// Generation of the FDT Compact documentation based Xml data.
        /// for special pages.
        /// </summary>
        /// <param name="xmlTree">xml data</param>
        /// <param name="details">print details</param>
        public void GenerateSpecialDocumentation(FdtXmlDocument xmlTree, PrintDetails details)
        {
            try
            {
                // Special pages start a fresh tree with no standard parameter root and no P3
                // device data page, so only the cover from the print details and the pages of the
                // special document are present.
                nav = new Navigation();

                // WriteDeviceData fills the cover from the print details and does not read
                // instance variables. The context and the dictionary must still be set, because
                // the logo path, the view settings and the captions come from them.
                WriteDeviceData(details);

                // With null as npRoot, each top-level Page ends up directly in nav.Items. The null
                // check comes before the grouping and dropping rules in ReadTreenodes, so no echo
                // curve or scan group is made for special documents.
                FdtXmlElement root1 = xmlTree.SelectSingleElement("root");
                if (root1 != null)
                    ReadTreenodes(root1, null);
            }
            catch (Exception exp)
            {
                // No trace is written in this catch block. The tree keeps what was added before
                // the exception, and the caller cannot tell that generation stopped early.
                string exp1 = exp.Message;
            }
        }

        /// <summary>
        /// Builds a measured-value page from the first list that is not null, trying
        /// "MeasValuePageList", then "MeasValueWindowList", then "MeasValueList". If all three
        /// return null, the Blocks access throws and the catch leaves nav unchanged.
        /// </summary>
        public void GenerateMeasValuesDocumentation(XmlElement xeDynamicValues, VvoDeviceTypeInfo deviceInfo)
        {
            // Debug output is only compiled into debug builds, unlike the Trace calls in the other
            // generators, so a release build logs nothing for this method.
            Debug.WriteLine("GenerateMeasValuesDocumentation", "GenerateMeasValuesDocumentation");
            try
            {
                // The given device info replaces the stored one before anything else. A later
                // GetDocumentation then reports this device type even if building the list below
                // fails.
                this.deviceInfo = deviceInfo;

                // The function namespace in the context selects the device-specific method set,
                // which supplies the measured-value item lists through InvokeFunction by name.
                DtmMethodsBase dtmMethodsBase = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

                // One argument with block number 0 and the stored variables is used for all three
                // list functions, so the lists see the same variable set.
                DtmMethodArgument arg = new DtmMethodArgument(this.devData, context, dictionary, 0, parList);
                // A null result moves on to the next function name, and the first non-null list is
                // used. A device whose method set only provides MeasValueList gets two null
                // results first and then that list.
                MvItemInfoList mwList = (MvItemInfoList)dtmMethodsBase.InvokeFunction("MeasValuePageList", arg, null);
                if (mwList == null)
                    mwList = (MvItemInfoList)dtmMethodsBase.InvokeFunction("MeasValueWindowList", arg, null);
                if (mwList == null)
                    mwList = (MvItemInfoList)dtmMethodsBase.InvokeFunction("MeasValueList", arg, null);

                // The measured values are first built as intermediate XML and read into nav only
                // after the whole list has been processed, so the tree is never left half built by
                // the list loop.
                SXmlElement root = new SXmlElement("root");

                // A list with Blocks gives one Page per block. A flat list gives parameters
                // directly under root.
                if (mwList.Blocks != null)
                {
                    // Each block becomes one Page whose PageName and Label are the attribute names
                    // ReadTreenodes reads. Changing these names here breaks the routing and the
                    // captions there.
                    foreach (MvItemInfoList mwBlock in mwList.Blocks)
                    {
                        SXmlElement page = new SXmlElement("Page");
                        AddAttribute("PageName", mwBlock.Name, page);
                        AddAttribute("Label", mwBlock.Label, page);

                        // A block with items lists them as parameters. An empty block instead
                        // becomes one parameter named after the block itself, whose value is
                        // looked up as a dynamic value.
                        if (mwBlock.Items.Count != 0)
                        {
                            for (int i = 0; i < mwBlock.Items.Count; i++)
                            {
                                MvItemInfo item = mwBlock.Items[i];

                                // Items of control type Text are labels only and produce no
                                // parameter.
                                if (item.ControlType != MvItemInfo.ContolTypeSelection.Text)
                                {
                                    SXmlElement param = new SXmlElement("Parameter");
                                    // Items are cast to MvItemInfoList to reach Name, Label and
                                    // ContentType. An item of another type makes the cast throw,
                                    // which ends the whole method in the catch and leaves nav as
                                    // it was.
                                    AddAttribute("Name", ((MvItemInfoList)item).Name, param);
                                    AddAttribute("Text", ((MvItemInfoList)item).Label, param);
                                    // true.ToString() gives "True". ReadPage hides an item only
                                    // when the value is "false" in any letter case, so these
                                    // parameters are visible.
                                    AddAttribute("Visible", true.ToString(), param);

                                    // Value source depends on ContentType: an instance variable, a
                                    // constant text, or otherwise a dynamic value looked up first
                                    // as a child element named after the item and then as
                                    // DynVal[@name]. Anything not found is shown as "---".
                                    if (((MvItemInfoList)item).ContentType == "Variable")
                                    {
                                        // The variable is looked up by name and by the item's
                                        // block number, so the same variable name in two blocks
                                        // can give two different values on the page.
                                        InstanceVariable v = VariablesAccess.GetInstanceVariable(((MvItemInfoList)item).Name, item.BlockNo);
                                        if (v != null)
                                            AddAttribute("Value", v.ValueStr, param);
                                        else
                                            AddAttribute("Value", "---", param);
                                    }
                                    else if (((MvItemInfoList)item).ContentType == "Const")
                                    {
                                        // Const items show their ValueText as it is, with no
                                        // lookup in variables or dynamic values.
                                        AddAttribute("Value", item.ValueText, param);
                                    }
                                    else
                                    {
                                        // The item name is used as a relative XPath, so it matches
                                        // a child element whose tag equals the item name. A DynVal
                                        // entry with a name attribute is only tried if this finds
                                        // nothing.
                                        XmlElement valEl = (XmlElement)xeDynamicValues.SelectSingleNode(((MvItemInfoList)item).Name);
                                        if (valEl != null)
                                            AddAttribute("Value", valEl.GetAttribute("valueStrFm") + " " + valEl.GetAttribute("unitStr"), param);
                                        else
                                        {
                                            // Second lookup: a DynVal element whose name attribute
                                            // equals the item name. The name is put between double
                                            // quotes inside the XPath predicate.
                                            valEl = (XmlElement)xeDynamicValues.SelectSingleNode("DynVal[@name=\"" + ((MvItemInfoList)item).Name + "\"]");
                                            if (valEl != null)
                                                AddAttribute("Value", valEl.GetAttribute("valueStrFm") + " " + valEl.GetAttribute("unitStr"), param);
                                            else
                                                AddAttribute("Value", "---", param);
                                        }
                                    }

                                    // Parameters are appended in item order, so the page keeps the
                                    // order of the device's list. Text-type items leave no gap.
                                    page.AddElement(param);
                                }
                            }
                        }
                        else
                        {
                            // This block-level parameter has no Visible attribute. ReadPage treats
                            // a missing value as visible, so it is still shown.
                            SXmlElement param = new SXmlElement("Parameter");
                            AddAttribute("Name", mwBlock.Name, param);
                            AddAttribute("Text", mwBlock.Label, param);

                            XmlElement valEl = (XmlElement)xeDynamicValues.SelectSingleNode(mwBlock.Name);
                            if (valEl != null)
                                AddAttribute("Value", valEl.GetAttribute("valueStrFm") + " " + valEl.GetAttribute("unitStr"), param);
                            else
                            {
                                valEl = (XmlElement)xeDynamicValues.SelectSingleNode("DynVal[@name=\"" + mwBlock.Name + "\"]");
                                if (valEl != null)
                                    AddAttribute("Value", valEl.GetAttribute("valueStrFm") + " " + valEl.GetAttribute("unitStr"), param);
                                else
                                    AddAttribute("Value", "---", param);
                            }

                            page.AddElement(param);
                        }
                        // The page is added to root even when none of its items produced a
                        // parameter, so an empty block still appears as an empty page.
                        root.AddElement(page);
                    }
                }
                else
                {
                    // A list without blocks puts its parameters straight under root. The ReadPage
                    // call below picks them up into the measured-value root page.
                    for (int i = 0; i < mwList.Items.Count; i++)
                    {
                        MvItemInfo item = mwList.Items[i];

                        if (item.ControlType != MvItemInfo.ContolTypeSelection.Text)
                        {
                            SXmlElement param = new SXmlElement("Parameter");
                            AddAttribute("Name", ((MvItemInfoList)item).Name, param);
                            AddAttribute("Text", ((MvItemInfoList)item).Label, param);
                            AddAttribute("Visible", true.ToString(), param);

                            string sDynValName = ((MvItemInfoList)item).Name;
                            // The flat list only looks at DynVal[@name] and does not try a child
                            // element named after the item.
                            XmlElement val = (XmlElement)xeDynamicValues.SelectSingleNode("DynVal[@name=\"" + sDynValName + "\"]");
                            if (val != null)
                                AddAttribute("Value", val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr"), param);
                            else
                                AddAttribute("Value", "---", param);

                            // Flat-list parameters sit next to any Page element, not inside one,
                            // which is why root is read with ReadPage as well as ReadTreenodes.
                            root.AddElement(param);
                        }
                    }
                }

                // The built XML is parsed back into an FdtXmlDocument, so the same readers serve
                // this generator, the constructors and the special pages.
                FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
                // nav is replaced only now, so an exception while the lists were being built
                // leaves the previous tree in place.
                nav = new Navigation();

                // The cover comes first here as well and is read through VariablesAccess, so the
                // environment set at construction must still be current.
                WriteDeviceDataForCover();

                if (context.Plattform == "P3")
                    GenerateP3DeviceDataPage();

                NavPage npRoot = new NavPage();
                // The root page key is MeasRange and its caption comes from the dictionary. Pages
                // read below are filed under it unless their names route them elsewhere.
                npRoot.Name = "MeasRange";
                npRoot.Text = dictionary.Text("2001");
                nav.Items.Add(npRoot);

                FdtXmlElement root1 = xmlTree.SelectSingleElement("root");
                if (root1 != null)
                {
                    // ReadPage picks up parameters directly under root, which the flat list
                    // produces. ReadTreenodes then picks up the Page children.
                    ReadPage(root1, npRoot);
                    ReadTreenodes(root1, npRoot);
                }
            }

            catch (Exception exp)
            {
                // The message and the stack trace go to debug output. nav stays as it was if the
                // failure happened before the tree was replaced.
                string exp1 = exp.Message;
                Debug.WriteLine("Error: " + exp1, "GenerateMeasValuesDocumentation");
                Debug.WriteLine("Stack: " + exp.StackTrace, "GenerateMeasValuesDocumentation");
            }
        }

        /// <summary>
        /// A null xeDynamicValues is swapped for an empty element, so the builders find nothing and
        /// show "---" instead of throwing on SelectSingleNode.
        /// </summary>
        public void GenerateDiagnosisDocumentation(XmlElement xeDynamicValues, VvoDeviceTypeInfo deviceInfo, InstanceVariables onlineData)
        {
            try
            {
                // The device info given replaces the stored one first, so it is kept even if the
                // diagnosis build below fails.
                this.deviceInfo = deviceInfo;
                if (xeDynamicValues == null)  xeDynamicValues = new XmlDocument().CreateElement("dummy");

                // BuildDiagnostic picks the builder by device type. Every builder returns a root
                // element whose direct Parameter children and Page children are read below.
                SXmlElement root = BuildDiagnostic(xeDynamicValues, onlineData);

                FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
                // As in the measured-value generator, nav is replaced only after the diagnosis XML
                // exists, so a failing builder leaves the old tree.
                nav = new Navigation();

                WriteDeviceDataForCover();

                if (context.Plattform == "P3")
                    GenerateP3DeviceDataPage();

                NavPage npRoot = new NavPage();
                // The root page key is Diagnosis. Its caption uses the same text id as the
                // fdtDiagnosis title in GetDocumentation, so the page and the document title
                // match.
                npRoot.Name = "Diagnosis";
                npRoot.Text = dictionary.Text("100");
                nav.Items.Add(npRoot);

                FdtXmlElement root1 = xmlTree.SelectSingleElement("root");
                if (root1 != null)
                {
                    // ReadPage takes single-value parameters placed directly under root, such as
                    // device state entries. ReadTreenodes then takes the Page children.
                    ReadPage(root1, npRoot);
                    ReadTreenodes(root1, npRoot);
                }
            }
            catch (Exception exp)
            {
                // Only the message is traced. The caller cannot tell whether nav was replaced
                // before the exception.
                Trace.WriteLine("# GenerateDiagnosisDocumentation Error: " + exp.Message, "Documentation");
                string exp1 = exp.Message;
            }
        }

        public void GenerateConfigurationDocumentation(XmlElement xeDynamicValues, VvoDeviceTypeInfo deviceInfo)
        {
            try
            {
                // As in the diagnosis generator, the stored device info is replaced before
                // anything is built.
                this.deviceInfo = deviceInfo;

                // xeDynamicValues is passed on without a null check. None of the configuration
                // builders in this class reads it, so a null value does not reach a lookup.
                SXmlElement root = BuildConfiguration(xeDynamicValues);

                FdtXmlDocument xmlTree = new FdtXmlDocument(root.XML);
                nav = new Navigation();

                WriteDeviceDataForCover();

                if (context.Plattform == "P3")
                    GenerateP3DeviceDataPage();

                NavPage npRoot = new NavPage();
                // The page name is an internal key with the spelling kept as is; only np.Text is
                // shown.
                npRoot.Name = "Conficuration";
                // The caption uses the same text id as the fdtConfiguration title in
                // GetDocumentation, so the page and the document title match.
                npRoot.Text = dictionary.Text("5000");
                nav.Items.Add(npRoot);

                FdtXmlElement root1 = xmlTree.SelectSingleElement("root");
                if (root1 != null)
                {
                    // The configuration builders put their parameters directly under root, so
                    // ReadPage is the step that fills the page here. ReadTreenodes finds no Page
                    // children from them.
                    ReadPage(root1, npRoot);
                    ReadTreenodes(root1, npRoot);
                }
            }
            catch (Exception exp)
            {
                // The message is traced first and the stack trace after it, both under the
                // Documentation category.
                Trace.WriteLine("x GenerateConfigurationDocumentation Error: " + exp.Message, "Documentation");
                Trace.Indent();
                Trace.WriteLine("  " + exp.StackTrace, "Documentation");
                Trace.Indent();
                string exp1 = exp.Message;
            }
        }

        /// <summary>
        /// Turns each Page element into a NavPage and files it by page name: at the top level,
        /// under a shared "Echokurve" or "ScanMst" group, dropped, or under npRoot. Returns the
        /// number of parameters read, counting nested pages.
        /// </summary>
        private int ReadTreenodes(FdtXmlElement xmlElement, NavPage npRoot)
        {
            // Running total of parameters read in this element's pages and in all their nested
            // pages.
            int iReturn = 0;

            // Only direct Page children are selected. Deeper pages are reached through the
            // recursive call, with np as their root.
            FdtXmlElementList xl = xmlElement.SelectElements("Page");
            foreach (FdtXmlElement x in xl)
            {
                // Label becomes the shown text, and PageName is the routing key compared below.
                string label = x.GetAttribute("Label");
                string pageName = x.GetAttribute("PageName");
                string indexNo = x.GetAttribute("IndexNo");
                string SplitPage = x.GetAttribute("SplitPageAlowed");
                // iCnt only reaches the total when the page was filed without an exception; a
                // failing page adds nothing.
                int iCnt = 0;

                // For example, PageName "Out" with IndexNo "2" gives the NavPage name "Out2". The
                // routing below still compares the plain PageName, so both indexed pages follow
                // the same rule.
                NavPage np = new NavPage();
                // IndexNo is appended so that repeated page names with different indexes stay
                // distinct.
                np.Name = pageName + indexNo;
                np.Text = label;

                // The attribute is spelled SplitPageAlowed, and producers must use that exact
                // spelling. Any letter case of "true" turns splitting on; any other value leaves
                // the default.
                if (SplitPage.ToLower() == "true")
                    np.SplitPageAllowed = true;

                try
                {
                    // The page's own parameters are read before its child pages, so np has its
                    // items when the children are nested into it.
                    iCnt += ReadPage(x, np);
                    // Recursion reads child pages into np before np itself is filed, so children
                    // end up nested under their parent.
                    iCnt += ReadTreenodes(x, np);

                    // The routing rules apply at every depth. A nested Spezialparameter page is
                    // still added to nav.Items, not to its parent page.
                    if (pageName.Equals("Spezialparameter") || pageName.Equals("SpecialParameter"))
                    {
                        // Special and lab parameter pages go to the top level with a wider label
                        // column: 65 and 67 percent of the width instead of the default.
                        np.TabPosPercent = 65;
                        // Added to the top level of nav, not under npRoot, right after the cover
                        // and any earlier top-level pages.
                        nav.Items.Add(np);
                    }
                    else if (pageName.Equals("Laborparameter"))
                    {
                        np.TabPosPercent = 67;
                        nav.Items.Add(np);
                    }
                    else if (pageName.Equals("ScanMst") || pageName.StartsWith("EventOverviewP3_") ||
                        ((npRoot == null)))
                        nav.Items.Add(np);
                    else if (pageName.Equals("Echokurve") || pageName.Equals("ComparisonCurve"))
                    {
                        // The first echo curve or comparison curve page creates the shared
                        // "Echokurve" group; later ones join it. A "ScanMst" page filed directly
                        // and a "mst…" group both use the name "ScanMst", and GetItemByName
                        // returns whichever it finds.
                        NavPage np1 = nav.Items.GetItemByName("Echokurve");
                        // The group is searched for at the top level only, which is where it is
                        // created, so all echo curve pages of one run share it.
                        if (np1 == null)
                        {
                            np1 = new NavPage();
                            np1.Name = "Echokurve";
                            // The group caption comes from the dictionary. Member pages keep their
                            // own labels and become its children.
                            np1.Text = dictionary.Text("dev1_sId_131217_171149");
                            nav.Items.Add(np1);
                        }
                        // Pages join the group in the order they are read from the XML.
                        np1.ChildNavPages.Add(np);
                    }
                    else if (pageName.StartsWith("mst"))
                    {
                        // Pages whose name starts with mst are collected under one group. For
                        // example, mst1 and mst2 both end up under the ScanMst group that the
                        // first of them creates. The prefix check is case-sensitive.
                        NavPage np1 = nav.Items.GetItemByName("ScanMst");
                        if (np1 == null)
                        {
                            np1 = new NavPage();
                            np1.Name = "ScanMst";
                            np1.Text = dictionary.Text("6125");
                            nav.Items.Add(np1);
                        }
                        np1.ChildNavPages.Add(np);
                    }
                    else if (pageName.Equals("C62Messstelle") || pageName.Equals("ScanMstPage"))
                    {
                    }
                    else if (pageName.Equals("ErrorOverviewP3"))
                    {
                    }
                    else
                        npRoot.ChildNavPages.Add(np);

                    // The page count is added only after filing has succeeded. A page whose filing
                    // threw contributes nothing, even though its parameters were already read.
                    iReturn += iCnt;
                }
                catch(Exception exp)
                {
                    // A failing page is traced and skipped, and the loop goes on with the next
                    // Page, so one bad page does not stop its siblings.
                    Trace.WriteLine("x ReadTreenodes Error: " + exp.Message, "Documentation");
                    string exp1 = exp.Message;
                }
            }
            // Recursive callers add this count to their own, so the top-level result covers every
            // nested page.
            return iReturn;
        }

        /// <summary>
        /// Reads every Parameter child into an ElementResult. Visible and Synchronized are true
        /// unless the attribute says "false" in any letter case, so a missing attribute counts as
        /// true.
        /// </summary>
        private int ReadPage(FdtXmlElement xmlElement, NavPage np)
        {
            int iReturn = 0;
            // Only direct Parameter children are read. Parameters inside Table and Column elements
            // are handled by ReadTables.
            FdtXmlElementList xl = xmlElement.SelectElements("Parameter");
            foreach (FdtXmlElement x in xl)
            {
                ElementResult er = new ElementResult();
                er.Name = x.GetAttribute("Name");
                er.Text = x.GetAttribute("Text");
                er.Value = x.GetAttribute("Value");
                er.Message = x.GetAttribute("Message");
                string visible = x.GetAttribute("Visible");
                // The comparison ignores letter case, so "FALSE" hides the entry, while values
                // like "0" or "no" still show it.
                if (visible.ToLower() != "false")
                    er.Visible = true;
                else
                    er.Visible = false;
                string Synchronized = x.GetAttribute("Synchronized");
                // Synchronized follows the same rule, so a value such as "no" still counts as
                // synchronized.
                if (Synchronized.ToLower() != "false")
                    er.Synchronized = true;
                else
                    er.Synchronized = false;

                // Tables and images hang on the same ElementResult. The last table or image read
                // sets Description.
                FdtXmlElementList tables = x.SelectElements("Table");
                // Tables fill er.ArrayElements and Description. GetDocumentationElements later
                // prefers this table data over a picture or a plain value.
                ReadTables(tables, er);

                FdtXmlElementList images = x.SelectElements("Image");
                // Images are read after tables, so when a parameter has both, the image text ends
                // up in Description.
                ReadImages(images, er);

                try
                {
                    // The add is guarded on its own. If it throws, the entry is lost but is still
                    // counted in the return value.
                    np.Items.Add(er);
                }
                catch (Exception exp)
                {
                    string exp1 = exp.Message;
                }

                iReturn++;
            }
            return iReturn;
        }

        /// <summary>
        /// Each Column becomes one ArrayColumn with its Parameter children as rows. Columns of all
        /// tables go into the same collection, so two tables on one parameter show up as one wider
        /// table. Returns the total row count.
        /// </summary>
        private int ReadTables(FdtXmlElementList xmlTables, ElementResult erRoot)
        {
            // Counts the rows of all tables and columns of this parameter.
            int iReturn = 0;
            try
            {
                foreach (FdtXmlElement xmlTable in xmlTables)
                {
                    // The collection is created with the first table only, so a parameter without
                    // tables keeps ArrayElements null. GetDocumentationElements checks for that.
                    if(erRoot.ArrayElements == null)
                        erRoot.ArrayElements = new ElementArrayResultCollection();

                    string sDescription = xmlTable.GetAttribute("Text");
                    // With several tables, only the text of the last table is kept.
                    erRoot.Description = sDescription;

                    // Columns are direct children of the table. Their order gives the column order
                    // in the output.
                    FdtXmlElementList xmlCols = xmlTable.SelectElements("Column");

                    foreach (FdtXmlElement col in xmlCols)
                    {
                        ArrayColumn arrCol = new ArrayColumn();
                        arrCol.Name = col.GetAttribute("Name");
                        arrCol.Text = col.GetAttribute("Text");

                        // Each Parameter inside a column is one row. Rows of different columns
                        // belong together only by position.
                        FdtXmlElementList xmlRows = col.SelectElements("Parameter");

                        foreach (FdtXmlElement xmlRow in xmlRows)
                        {
                            string sArrName = xmlRow.GetAttribute("Name");
                            string sArrText = xmlRow.GetAttribute("Text");
                            string sArrMeasVal = xmlRow.GetAttribute("Value");

                            // A row carries a name, a text and a value. Only Value is used when
                            // GetDocumentation builds the table rows.
                            ElementResult erRow = new ElementResult(sArrName, sArrText, sArrMeasVal);

                            arrCol.Rows.Add(erRow);
                            iReturn++;
                        }
                        // The column is added even when it has no rows, so its header still
                        // appears.
                        erRoot.ArrayElements.Add(arrCol);
                    }
                }
            }
            catch (Exception exp)
            {
                // A failure stops all remaining tables of this parameter. Columns already added
                // stay in place.
                string exp1 = exp.Message;
                Trace.WriteLine("x ReadTable Error: " + exp.Message, "Documentation");
            }
            return iReturn;
        }

        /// <summary>
        /// Only images found by name in SpecialPages.images are taken; a missing name or an unknown
        /// picture is skipped without a trace. Each picture is added to nav at most once. The
        /// return value is always 0.
        /// </summary>
        private int ReadImages(FdtXmlElementList xmlImages, ElementResult erRoot)
        {
            int iReturn = 0;
            try
            {
                foreach (FdtXmlElement img in xmlImages)
                {
                    // Name links the entry to a Picture with the same name, and Text becomes the
                    // description shown with it.
                    string imgName = img.GetAttribute("Name");
                    string imgText = img.GetAttribute("Text");
                    if (imgName != "") // wurde angegeben
                    {
                        // SpecialPages.images is a static collection, so the pictures that can be
                        // found here are whatever that collection holds at read time.
                        Picture p = SpecialPages.images.GetItemByName(imgName);
                        if (p != null)
                        {
                            // The entry keeps the picture name. GetDocumentation later writes it
                            // as the path of a GraphicReference.
                            erRoot.Picture = imgName;
                            erRoot.Description = imgText;
                            // A picture used by several entries is stored only once in
                            // nav.Pictures, because of the Contains check.
                            if (!nav.Pictures.Contains(p))
                                nav.Pictures.Add(p);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                string exp1 = exp.Message;
                Trace.WriteLine("x ReadImage Error: " + exp.Message, "Documentation");
            }
            return iReturn;
        }

        /// <summary>
        /// Fills nav.DeviceData for the cover page. Visible entries become rows in the device
        /// table. The entries hidden further down carry labels, texts and settings the viewer
        /// needs, such as captions, the table colour, the language and the dictionary path. Any
        /// exception stops the rest of the list and is only traced.
        /// </summary>
        private void WriteDeviceDataForCover()
        {
            Trace.WriteLine("+ WriteDeviceDataForCover", "Documentation");
            ElementResult er;
            try
            {
                // Bus type, platform and measuring type are taken from the SubDeviceType variable,
                // not from context.DeviceTypeId as some other methods here do.
                ZalvarenSubDeviceId c = new ZalvarenSubDeviceId(VariablesAccess.GetValue("SubDeviceType"));

                // On FF the device tag comes from the FF PD tag variable; P3 uses a different
                // variable name from other platforms.
                if (c.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                {
                    if (c.Plattform == "P3")
                        er = new ElementResult("DeviceTag",
                                               VariablesAccess.GetName("FF_RB_PDTag_Text"),
                                               VariablesAccess.GetValue("FF_RB_PDTag_Text"));
                    else
                        er = new ElementResult("DeviceTag",
                                               VariablesAccess.GetName("FfPdTag"),
                                               VariablesAccess.GetValue("FfPdTag"));
                    // The synchronized flag is taken from the DeviceTag variable even when the
                    // value came from the FF tag variable.
                    er.Synchronized = VariablesAccess.IsSyncronized("DeviceTag");
                    nav.DeviceData.Add(er);
                }
                else
                {
                    er = new ElementResult("DeviceTag",
                                           VariablesAccess.GetName("DeviceTag"),
                                           VariablesAccess.GetValue("DeviceTag"));
                    er.Synchronized = VariablesAccess.IsSyncronized("DeviceTag");
                    nav.DeviceData.Add(er);
                }

                // GetName gives the label and GetValue the value text. Both come from the variable
                // set stored in VariablesAccess.
                er = new ElementResult("Serialnumber",
                                       VariablesAccess.GetName("Serialnumber"),
                                       VariablesAccess.GetValue("Serialnumber"));
                // A serial number of "0" is shown as "---"; the inline comment reads it as no
                // connection made yet.
                if (er.Value == "0") //evtl. ist noch keine Verbindung aufgebaut worden
                    er.Value = "---";
                er.Synchronized = VariablesAccess.IsSyncronized("Serialnumber");
                nav.DeviceData.Add(er);

                er = new ElementResult("DeviceName",
                                       VariablesAccess.GetName("DeviceName"),
                                       VariablesAccess.GetValue("DeviceName"));
                er.Synchronized = VariablesAccess.IsSyncronized("DeviceName");
                nav.DeviceData.Add(er);

                // Optional entries are only added when the variable has a value; an empty value
                // leaves the row out instead of showing an empty one.
                if (VariablesAccess.GetValue("PowerSupply") != "")
                {
                    er = new ElementResult("PowerSupply",
                                           VariablesAccess.GetName("PowerSupply"),
                                           VariablesAccess.GetValue("PowerSupply"));
                    er.Synchronized = VariablesAccess.IsSyncronized("PowerSupply");
                    nav.DeviceData.Add(er);
                }

                // Address rows depend on the bus type. FF uses its node address, pb a P3 or
                // generic address variable, and the HART and vbus types a HART address. Any other
                // bus type gets no address row.
                if (c.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                {
                    // The entry name is DeviceAddress for every bus type, so the row keeps one key
                    // whatever the bus.
                    er = new ElementResult("DeviceAddress",
                                           VariablesAccess.GetName("FfNodeAddress"),
                                           VariablesAccess.GetValue("FfNodeAddress"));
                    er.Synchronized = VariablesAccess.IsSyncronized("FfNodeAddress");
                    nav.DeviceData.Add(er);
                }
                else if (c.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                {
                    if (c.Plattform == "P3")
                        er = new ElementResult("DeviceAddress",
                                               VariablesAccess.GetName("PA_PB_DeviceAddress_Data"),
                                               VariablesAccess.GetValue("PA_PB_DeviceAddress_Data"));
                    else
                        er = new ElementResult("DeviceAddress",
                                               VariablesAccess.GetName("ProfibusAddress"),
                                               VariablesAccess.GetValue("ProfibusAddress"));
                    // Falls back to a dictionary label when the address variable has no name.
                    if (er.Text == "")
                        er.Text = dictionary.Text("2236");
                    // Address entries are marked as synchronized without checking variable status.
                    er.Synchronized = true;
                    nav.DeviceData.Add(er);
                    // For pb, TargetAddress is shown only when the variable holds a value, with a
                    // dictionary label when it has no name.
                    if (VariablesAccess.GetValue("TargetAddress") != "")
                    {
                        er = new ElementResult("TargetAddress",
                                               VariablesAccess.GetName("TargetAddress"),
                                               VariablesAccess.GetValue("TargetAddress"));
                        if (er.Text == "")
                            er.Text = dictionary.Text("dev1_sId_97");
                        er.Synchronized = true;
                        nav.DeviceData.Add(er);
                    }
                }
                else if ((c.BusType == ZalvarenSubDeviceId.BusTypes.hart4L) ||
                         (c.BusType == ZalvarenSubDeviceId.BusTypes.hart2L1) ||
                         (c.BusType == ZalvarenSubDeviceId.BusTypes.hart2L2) ||
                         (c.BusType == ZalvarenSubDeviceId.BusTypes.vbus)
                        )
                {
                    //nur bei wire2wireoder Modbus DeviceAddress anzeigen
                    if (VariablesAccess.GetValue("HartAddress") != "")
                    {
                        // The HART address row is left out when the variable is empty, so a device
                        // without it shows no empty address line.
                        er = new ElementResult("DeviceAddress",
                                               VariablesAccess.GetName("HartAddress"),
                                               VariablesAccess.GetValue("HartAddress"));
                        er.Synchronized = VariablesAccess.IsSyncronized("HartAddress");
                        nav.DeviceData.Add(er);
                    }

                    // proTrac devices show the Mgc address instead of the target address. The
                    // other devices of these bus types show the target address when it is set.
                    if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                    {
                        // MGC-Sensoradresse für TOA
                        if (VariablesAccess.GetValue("MgcAddress") != "")
                        {
                            // Falls back to a dictionary label when the variable has no name.
                            string label = VariablesAccess.GetName("MgcAddress");
                            if (label == "")
                                label = dictionary.Text("dev3_sId_242");
                            er = new ElementResult("MgcAddress", label,
                                                   VariablesAccess.GetValue("MgcAddress"));
                            er.Synchronized = true;
                            nav.DeviceData.Add(er);
                        }
                    }
                    else
                    {
                        if (VariablesAccess.GetValue("TargetAddress") != "")
                        {
                            string label = VariablesAccess.GetName("TargetAddress");
                            if (label == "")
                                label = dictionary.Text("dev1_sId_97");
                            er = new ElementResult("TargetAddress", label,
                                                   VariablesAccess.GetValue("TargetAddress"));
                            er.Synchronized = true;
                            nav.DeviceData.Add(er);
                        }
                    }
                }

                // The device-specific method set decides whether WHG and SIL are shown and formats
                // the firmware version text.
                DtmMethodsBase MethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                DtmMethodArgument args =
                    new DtmMethodArgument(devData, context, dictionary, 0, parList);
                // CheckWhg gates WHG approval by firmware version. On MetScanPr devices
                // ApprovalWhgVisible can also switch it off. Both must allow it and the value must
                // not be empty.
                bool bEnable = MethodBas.CheckWhg(context, devData.GetVariable("FirmwareVersion").ValueInt);

                //jetzt für erweiterte Abfragen (könnte noch überschrieben werden sein; #1280)
                if (MethodBas is MetScanPrMethods)
                    bEnable &= ((MetScanPrMethods)MethodBas).ApprovalWhgVisible(args);

                // The WHG row needs both the method checks above and a non-empty value.
                if (bEnable && VariablesAccess.GetValue("ApprovalWhg") != "")
                {
                    er = new ElementResult("ApprovalWhg",
                                           VariablesAccess.GetName("ApprovalWhg"),
                                           VariablesAccess.GetValue("ApprovalWhg"));
                    // The variable is looked up with block number -1, the same as for the SIL
                    // entry below. Its status decides the synchronized flag.
                    InstanceVariable iv = VariablesAccess.GetInstanceVariable("ApprovalWhg", -1);
                    // Synchronized here means the status is equal to the device or set by hand,
                    // unlike IsSyncronized used elsewhere.
                    er.Synchronized = (iv.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
                                       iv.Status == InstanceVariables.InstanceDataStatusTypes.validModified);
                    nav.DeviceData.Add(er);
                }
                // CheckSil and a non-empty value are both needed, and the platform and measuring
                // type filter below narrows the SIL row further.
                if (MethodBas.CheckSil(args) && VariablesAccess.GetValue("ApprovalSil") != "")
                {
                    // SIL approval is shown on the cover only for P3, TOF or TOA devices, even
                    // when CheckSil allows it.
                    if ((context.Plattform == "P3") ||
                        (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx) ||
                        (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac))
                    {
                        er = new ElementResult("ApprovalSil",
                                               VariablesAccess.GetName("ApprovalSil"),
                                               VariablesAccess.GetValue("ApprovalSil"));
                        InstanceVariable iv = VariablesAccess.GetInstanceVariable("ApprovalSil", -1);
                        er.Synchronized = (iv.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
                                           iv.Status == InstanceVariables.InstanceDataStatusTypes.validModified);
                        nav.DeviceData.Add(er);
                    }
                }
                // The firmware text comes from the method set, not from the variable directly, so
                // its format depends on the device family.
                er = new ElementResult("FirmwareVersion",
                                       VariablesAccess.GetName("FirmwareVersion"),
                                       MethodBas.GetFirmwareVersionAscii(args));
                er.Synchronized = VariablesAccess.IsSyncronized("FirmwareVersion");
                // The "0" check runs after Synchronized is set, so a "---" value keeps the
                // original synchronized flag.
                if (er.Value == "0")//evtl. ist noch keine Verbindung aufgebaut worden
                    er.Value = "---";
                nav.DeviceData.Add(er);

                // Messbereich nur bei diesen Mess-Typen anzeigen
                if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                    c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs ||
                    c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                {
                    // The range text uses unit index 7 of the pressure list and format "0.00#",
                    // for example min 0 and max 2.5 give "0.00 … 2.50" plus the unit.
                    UnitList ul = new UnitList(UnitList.UnitTypeInfos.Pressure);
                    string s = "";
                    s += VariablesAccess.GetDblValue("MeasRangeMin").ToString("0.00#");
                    s += " … ";
                    s += VariablesAccess.GetDblValue("MeasRangeMax").ToString("0.00#");
                    // ul.Unit(7) picks a fixed entry of the pressure unit list. The range values
                    // are printed as stored and are not converted to it.
                    s += " " + ul.Unit(7);

                    // evtl. Messart auch anzeigen
                    if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                        c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                    {
                        // MeasurementType 3 and 2 add a dictionary suffix; other values add
                        // nothing.
                        int i = VariablesAccess.GetIntValue("MeasurementType");
                        if (i == 3)
                            s += " (" + dictionary.Text("84") + ")";
                        if (i == 2)
                            s += " (" + dictionary.Text("85") + ")";
                    }

                    // The range row has no single variable behind it, so its label comes from the
                    // dictionary and it is marked as synchronized.
                    er = new ElementResult("MeasRange",
                                           dictionary.Text("3385"),
                                           s);
                    er.Synchronized = true;
                    nav.DeviceData.Add(er);
                }
                // Version rows are marked as synchronized without checking the variable status.
                er = new ElementResult("DtmVersionCreation",
                                       VariablesAccess.GetName("DtmVersionCreation"),
                                       VariablesAccess.GetValue("DtmVersionCreation"));
                er.Synchronized = true;
                nav.DeviceData.Add(er);

                er = new ElementResult("DTMVersionLastSave",
                                       VariablesAccess.GetName("DTMVersionLastSave"),
                                       VariablesAccess.GetValue("DTMVersionLastSave"));
                er.Synchronized = true;
                nav.DeviceData.Add(er);

                // The family check uses the context's device type id, while c above was built from
                // the SubDeviceType variable.
                ZalvarenSubDeviceId ssd1 = new ZalvarenSubDeviceId(context.DeviceTypeId);
                // Only the DISG1 family gets a PIN row on the cover. P3 device data pages use a
                // wider family list of their own.
                if (ssd1.FamilyName == "DISG1")
                {
                    // When the device is locked, the PIN is replaced by "****" so that it does not
                    // appear in print.
                    if (context.OnlineInfo.LockState == DtmContext.DeviceLockStates.Locked)
                        er = new ElementResult("PIN", VariablesAccess.GetName("Pin"), "****");
                    else
                        er = new ElementResult("PIN", VariablesAccess.GetName("Pin"), VariablesAccess.GetValue("Pin"));
                    er.Synchronized = true;
                    nav.DeviceData.Add(er);
                }

                // Hidden entries from here on hold no device data; they carry captions and
                // settings for the viewer and are skipped by GetDocumentationDeviceData.
                er = new ElementResult("Vendor", "", context.DtmVendor.FullName);
                // From here on every entry has an empty Text. Only the Name key and the Value are
                // meant to be read, which is why they are hidden.
                er.Visible = false;
                nav.DeviceData.Add(er);

                // Met6xx, Prad6x and proTrac devices use a different caption text for the sensor
                // documentation than the others. GetDocumentationDeviceData makes the same choice
                // for its group name.
                if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx ||
                    c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Prad6x ||
                    c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                    er = new ElementResult("SensorDocumentation", "", dictionary.Text("5156"));
                else
                    er = new ElementResult("SensorDocumentation", "", dictionary.Text("2225"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("For", "", "");
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Date", "", dictionary.Text("29036"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Generated", "", dictionary.Text("29037"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                // The vendor's collection name and the context's collection are joined with a
                // space. The trailing empty string adds nothing to the result.
                er = new ElementResult("DTM_Collection", "",
                                       string.Concat(context.DtmVendor.CollectionName, " ", context.DtmCollection, ""));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Notes", "", dictionary.Text("25"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                // Contents and TableOfContent use the same dictionary text under two keys.
                er = new ElementResult("Contents", "", dictionary.Text("2241"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Footnote", "", dictionary.Text("2226"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("PrintOutNote", "", dictionary.Text("29027"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Print", "", dictionary.Text("dev3_sId_246"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Page", "", dictionary.Text("29023"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Cover", "", dictionary.Text("29041"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("DeviceData", "", dictionary.Text("3354"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("TableOfContent", "", dictionary.Text("2241"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                #region Bitmap vom Gerät
                //DeviceBmp
                string sBmp = Path.Combine(context.DtmPath, "Bitmaps", "Documentation", "setup2.png");
                // Later checks override earlier ones, so setup2.png is used unless the method set
                // is ProTracFunctions or P3FmcwFunctions.
                if (MethodBas is ProTracFunctions)
                    sBmp = Path.Combine(context.DtmPath, "Bitmaps", "Documentation", "ProTrac.png");
                if (MethodBas is P3FmcwFunctions)
                    sBmp = Path.Combine(context.DtmPath, "Bitmaps", "Documentation", "DocuPS_11169.jpg");

                // A 1×1 placeholder is used when the file is missing, so a picture entry always
                // exists and the viewer finds the name.
                Bitmap bmp = new Bitmap(1, 1);

                // A missing file is traced with a dictionary message that takes the path as its
                // argument.
                if (File.Exists(sBmp))
                    bmp = new Bitmap(sBmp);
                else
                    Trace.WriteLine(dictionary.Text("111", sBmp), "Documentation");

                // The picture is scaled when it would be taller than 370 pixels at 96 dpi. Width
                // is capped at 570 and height otherwise set to 370, keeping the aspect ratio.
                // Example: 800×1000 at 96 dpi gives ratio 0.8; 360×0.8 = 288 is not above 570, so
                // the size becomes 296×370.
                if ((bmp.Height / (float)bmp.HorizontalResolution) * 96.0f > 370)
                {
                    // Another case: a 2000×600 picture at 96 dpi is 600 pixels tall and has a
                    // ratio of about 3.33. Since 360 × 3.33 = 1200 is above 570, it becomes
                    // 570×171.
                    float verhaeltnis = (float)bmp.Width / (float)bmp.Height;
                    // The width check uses 360 while the height used below is 370. Near the limit
                    // the width can then come out slightly above 570.
                    if (360 * verhaeltnis > 570)
                        bmp = new Bitmap(bmp, 570, (int)(570 / verhaeltnis));
                    else
                        bmp = new Bitmap(bmp, (int)(370 * verhaeltnis), 370);
                }
                // The scaled bitmap is wrapped as a Picture under the fixed name DeviceBmp, so the
                // viewer finds it under the same key for every device.
                Picture pDeviceBmp = new Picture(bmp);
                pDeviceBmp.Name = "DeviceBmp";
                // Text holds the file name only, even when the file was not found and the 1×1
                // bitmap is used.
                pDeviceBmp.Text = Path.GetFileName(sBmp);
                nav.Pictures.Add(pDeviceBmp);

                er = new ElementResult("DeviceBmp", "", "");
                // The picture reference is looked up through VariablesAccess with the file path as
                // the variable name, unlike the name "DeviceBmp" given to the Picture above.
                er.Picture = VariablesAccess.GetValue(sBmp);
                er.Visible = false;
                nav.DeviceData.Add(er);
                #endregion Bitmap vom Gerät

                #region Bitmap Vendor
                //VendorImage
                string sLogo = Path.Combine(context.DtmPath, "Bitmaps", "Documentation", "Logo.png");
                // A 1×1 bitmap is used again when the logo file is missing, so the VendorImage
                // picture always exists.
                bmp = new Bitmap(1, 1);
                if (File.Exists(sLogo))
                    bmp = new Bitmap(sLogo);
                else
                    Trace.WriteLine(dictionary.Text("111", sLogo), "Documentation");
                Picture pVendorImage = new Picture(bmp);
                pVendorImage.Name = "VendorImage";
                pVendorImage.Text = Path.GetFileName(sLogo);
                nav.Pictures.Add(pVendorImage);
                #endregion Bitmap Vendor

                // The table background colour is passed to the viewer as a signed ARGB integer in
                // text form.
                ViewSettings vs = ViewSettings.LoadFromFile(context.DtmPath + "\\xml\\ViewSettings.xml");
                // The view settings are loaded from the DTM directory on every call. The tree
                // colour becomes the table background colour.
                er = new ElementResult("TableBackColorArgb", "", vs.TreeColor.ToArgb().ToString());
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("LanguageId", "", context.LanguageId);
                er.Visible = false;
                nav.DeviceData.Add(er);

                // The dictionary path is built with a backslash separator appended to the DTM
                // path.
                er = new ElementResult("DictionaryPath", "", context.DtmPath + "\\language");
                er.Visible = false;
                nav.DeviceData.Add(er);

                Trace.WriteLine("- WriteDeviceDataForCover", "Documentation");
            }
            catch (Exception exp)
            {
                Trace.WriteLine("x WriteDeviceDataForCover Error: " + exp.Message, "Documentation");
                string exp1 = exp.Message;
            }
        }

        /// <summary>
        /// Cover data for special pages, taken from the print details. PrintDeviceData switches the
        /// device rows on or off in the printout. All rows are marked as synchronized.
        /// </summary>
        private void WriteDeviceData(PrintDetails details)
        {
            Trace.WriteLine("+ WriteDeviceData", "Documentation");
            ElementResult er;
            try
            {
                // Headline is hidden here, and the same text also becomes the SensorDocumentation
                // entry further down.
                er = new ElementResult("Headline", "", details.Headline);
                er.Visible = false;
                nav.DeviceData.Add(er);

                // Labels come from the dictionary rather than from variable names, because the
                // values come from details and not from variables.
                er = new ElementResult("DeviceTag", dictionary.Text("6052"), details.DeviceTag);
                // PrintDeviceData decides visibility. Hidden rows stay in DeviceData and are left
                // out only by output that filters on Visible.
                er.Visible = details.PrintDeviceData;
                er.Synchronized = true;
                nav.DeviceData.Add(er);

                er = new ElementResult("Serialnumber", dictionary.Text("1099"), details.SerialNr);
                er.Visible = details.PrintDeviceData;

                if (er.Value == "0") //evtl. ist noch keine Verbindung aufgebaut worden
                    er.Value = "---";

                er.Synchronized = true;
                nav.DeviceData.Add(er);

                er = new ElementResult("DeviceName", dictionary.Text("28"), details.DeviceName);
                er.Visible = details.PrintDeviceData;
                er.Synchronized = true;
                nav.DeviceData.Add(er);

                er = new ElementResult("DtmVersionCreation", dictionary.Text("29040"),
                                       details.RecordDtmVersion);
                er.Visible = details.PrintDeviceData;
                er.Synchronized = true;
                // A recorded DTM version of "0.0.0" or empty is shown as "---".
                if (er.Value == "0.0.0" || er.Value == "")
                    er.Value = "---";
                nav.DeviceData.Add(er);

                // Record start and end rows are only added when set, for records that have a time
                // span.
                if (details.RecordStartAt != "")
                {
                    // RecordStartAtStart and RecordEndAtStart are the entry keys. Only their
                    // dictionary labels and the recorded times are shown.
                    er = new ElementResult("RecordStartAtStart", dictionary.Text("2140"), details.RecordStartAt);
                    er.Visible = details.PrintDeviceData;
                    er.Synchronized = true;
                    nav.DeviceData.Add(er);
                }

                if (details.RecordEndAt != "")
                {
                    er = new ElementResult("RecordEndAtStart", dictionary.Text("2141"), details.RecordEndAt);
                    er.Visible = details.PrintDeviceData;
                    er.Synchronized = true;
                    nav.DeviceData.Add(er);
                }

                // The sensor documentation caption reuses the headline from the print details.
                er = new ElementResult("SensorDocumentation", "", details.Headline);
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Print", "", dictionary.Text("dev3_sId_246"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Date", "", dictionary.Text("29036"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Page", "", dictionary.Text("29023"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("DeviceData", "", dictionary.Text("3354"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("Notes", "", dictionary.Text("25"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("PrintOutNote", "", dictionary.Text("29027"));
                er.Visible = false;
                nav.DeviceData.Add(er);

                //VendorImage
                string sLogo = Path.Combine(context.DtmPath, "Bitmaps", "Documentation", "Logo.png");
                Bitmap bmp = new Bitmap(1, 1);
                if (File.Exists(sLogo))
                    bmp = new Bitmap(sLogo);
                else
                    Trace.WriteLine(dictionary.Text("111", sLogo), "Documentation");
                Picture pVendorImage = new Picture(bmp);
                pVendorImage.Name = "VendorImage";
                pVendorImage.Text = Path.GetFileName(sLogo);
                nav.Pictures.Add(pVendorImage);

                // The table colour, language and dictionary path entries are the same as on the
                // regular cover, so special pages look the same in the viewer.
                ViewSettings vs = ViewSettings.LoadFromFile(context.DtmPath + "\\xml\\ViewSettings.xml");
                er = new ElementResult("TableBackColorArgb", "", vs.TreeColor.ToArgb().ToString());
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("LanguageId", "", context.LanguageId);
                er.Visible = false;
                nav.DeviceData.Add(er);

                er = new ElementResult("DictionaryPath", "", context.DtmPath + "\\language");
                er.Visible = false;
                nav.DeviceData.Add(er);

                Trace.WriteLine("- WriteDeviceData", "Documentation");
            }
            catch(Exception exp)
            {
                Trace.WriteLine("x WriteDeviceData Error: " + exp.Message, "Documentation");
                string exp1 = exp.Message;
            }
        }

        #endregion

        #region WriteDocumenation
        /// <summary>
        /// Writes into the DTM directory from the context. context must be set, which the
        /// parameterless constructor alone does not do.
        /// </summary>
        public bool WriteDocumenation(string sFile)
        {
            return WriteDocumenation(sFile, context.DtmPath);
        }

        /// <summary>
        /// Writes nav with XmlSerializer to sPath plus sFile and returns false on any exception,
        /// such as a locked file. A separator is appended to sPath so that paths without a trailing
        /// slash work.
        /// </summary>
        public bool WriteDocumenation(string sFile, string sPath)
        {
            try
            {
                Trace.WriteLine("+ WriteDocumenation", "Documentation");
                // A path that ends in neither kind of slash gets a backslash. Path.Combine would
                // also insert a separator, so both forms give the same file.
                if (!sPath.EndsWith("\\") && !sPath.EndsWith("/"))
                    sPath += "\\";

                string file = Path.Combine(sPath, sFile);

                // If Serialize throws, the writer is not closed and the file handle stays open
                // until finalisation.
                TextWriter tw = new StreamWriter(file);
                // The whole Navigation is serialized, including the hidden device data entries
                // that the viewer reads its settings from.
                XmlSerializer xs = new XmlSerializer(typeof(Navigation));
                xs.Serialize(tw, nav);
                // Flush and Close run only when Serialize succeeded.
                tw.Flush();
                tw.Close();

                Trace.WriteLine("- WriteDocumenation", "Documentation");
            }
            catch (Exception exp)
            {
                Trace.WriteLine("x WriteDocumenation Exception: " + exp.Message, "Documentation");
                // Any failure, a locked target file for example, returns false. StartViewer relies
                // on that to try the next file name.
                return false;
            }
            return true;
        }
        #endregion

        #region GetDocumentation
        /// <summary>
        /// Returns the documentation xml
        /// </summary>
        /// <param name="functionCall">Function Id</param>
        /// <returns>The documentation data</returns>
        public string GetDocumentation(string functionCall)
        {
            Trace.WriteLine("+ GetDocumentation (" + functionCall + ")", "Documentation");
            string returnVal = "";

            // Parsing and the attribute read happen outside the try, so a malformed function call
            // throws to the caller.
            FdtXmlDocument fcDoc = new FdtXmlDocument(functionCall);
            // The call is expected as an FDT document whose FDTFunctionCall element carries
            // func:functionId.
            FdtXmlElement fc1 = fcDoc.SelectSingleElement("x:FDT/x:FDTFunctionCall");
            // The id is parsed to an int and cast to the enum. "6" gives fdtDiagnosis, whose title
            // uses text 100. An id outside the enum still casts and falls through to an empty
            // title.
            FunctionID funcId = (FunctionID)DtmMethodsBase.IntParse(fc1.GetAttribute("func:functionId"));

            try
            {
                // The result is an FDT root with schema attributes, a title, classification,
                // descriptor, version information and the documented variables.
                SXmlElement root = new SXmlElement("FDT");
                // The namespace declarations are added as plain attributes so that the x-schema
                // prefixes match the FDT schemas.
                root.AddAttribute("xmlns", "x-schema:DTMDocumentationSchema.xml");
                root.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");
                root.AddAttribute("xmlns:dtmi", "x-schema:DTMInformationSchema.xml");

                if (funcId == FunctionID.fdtOnlineParameterize)
                    root.AddAttribute("title", dictionary.Text("11061"));
                else if (funcId == FunctionID.fdtOfflineParameterize)
                    root.AddAttribute("title", dictionary.Text("3580"));
                else if (funcId == FunctionID.fdtObserve)
                    root.AddAttribute("title", dictionary.Text("38"));
                else if (funcId == FunctionID.fdtDiagnosis)
                    root.AddAttribute("title", dictionary.Text("100"));
                else if (funcId == FunctionID.fdtConfiguration)
                    root.AddAttribute("title", dictionary.Text("5000"));
                else
                    root.AddAttribute("title", "");

                // deviceInfo must be set; the constructors without it fill only SubDeviceType.
                root.AddAttribute("fdt:classificationId", deviceInfo.FdtClassificationId);

                // The descriptor is the dictionary text for the device's descriptor id, and it is
                // repeated in VersionInformation.
                root.AddAttribute("fdt:descriptor", dictionary.Text(deviceInfo.TypeDescriptorTextId));

                SXmlElement versionInformation = new SXmlElement("fdt:VersionInformation");
                versionInformation.AddAttribute("name", deviceInfo.Name);
                versionInformation.AddAttribute("vendor", deviceInfo.VendorName);
                // Version and date come from the context, while name and vendor come from
                // deviceInfo.
                versionInformation.AddAttribute("version", context.DtmVersion);
                versionInformation.AddAttribute("date", context.DtmDate);
                versionInformation.AddAttribute("descriptor", dictionary.Text(deviceInfo.TypeDescriptorTextId));
                root.AddElement(versionInformation);

                // The variables section is built from nav as it is at this moment, so a generator
                // must have run first.
                SXmlElement docVars = GetDocumentationElements(nav);
                root.AddElement(docVars);

                returnVal = root.XML;
                Trace.WriteLine("- GetDocumentation", "Documentation");
            }
            catch (Exception exp)
            {
                // On failure returnVal stays empty, and the empty string is returned to the
                // caller.
                Trace.WriteLine("x GetDocumentation Error: " + exp.Message, "Documentation");
            }
            return returnVal;
        }

        /// <summary>
        /// Top-level DocumentVariables: device data, except on P3 where it is already a page of its
        /// own, then one nested group per navigation page in order.
        /// </summary>
        private SXmlElement GetDocumentationElements(Navigation navi)
        {
            SXmlElement returnVal = new SXmlElement("DocumentVariables");
            // The outer group caption comes from the dictionary.
            AddAttribute("fdt:name", dictionary.Text("4203"), returnVal);

            // On P3 devices the device data is already a page of its own in nav.Items, so it is
            // not added here a second time.
            if (context.Plattform == "P3")
            {
            }
            else//Navigation ist verschieden
                returnVal.AddElement(GetDocumentationDeviceData(navi));

            // Each top-level page becomes a nested group in nav order, and its children are
            // converted recursively.
            foreach (NavPage np in navi.Items)
            {
                SXmlElement page = GetDocumentationElements(np);
                returnVal.AddElement(page);
            }

            return returnVal;
        }

        /// <summary>
        /// Only visible device data becomes DocumentVariable entries, so the hidden viewer entries
        /// are left out of the FDT output.
        /// </summary>
        private SXmlElement GetDocumentationDeviceData(Navigation navi)
        {
            SXmlElement returnVal = new SXmlElement("DocumentVariables");

            // Same caption choice as the hidden SensorDocumentation entry on the cover, also based
            // on the SubDeviceType variable.
            string s = dictionary.Text("2225");
            ZalvarenSubDeviceId c = new ZalvarenSubDeviceId(VariablesAccess.GetValue("SubDeviceType"));
            if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx ||
                c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Prad6x ||
                c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                s = dictionary.Text("5156");
            AddAttribute("fdt:name", s, returnVal);

            // Hidden entries such as Vendor, LanguageId or DictionaryPath are skipped, because
            // only Visible entries pass.
            foreach (ElementResult e1 in navi.DeviceData)
                if (e1.Visible)
                {
                    SXmlElement dv = new SXmlElement("DocumentVariable");
                    AddAttribute("fdt:name", e1.Text, dv);
                    AddAttribute("fdt:display", e1.Value, dv);
                    // The descriptor attribute is added only when Description holds text.
                    if ((e1.Description != null) && (e1.Description != ""))
                        AddAttribute("fdt:descriptor", e1.Description, dv);
                    returnVal.AddElement(dv);
                }
            return returnVal;
        }

        /// <summary>
        /// Converts one page and its children recursively. Each visible item becomes a table group,
        /// a graphic reference or a plain variable, and table output wins over a picture.
        /// </summary>
        private SXmlElement GetDocumentationElements(NavPage np)
        {
            SXmlElement returnVal = new SXmlElement("DocumentVariables");

            AddAttribute("fdt:name", np.Text, returnVal);

            // Hidden items are left out. For visible ones the checks run in the order table,
            // picture, plain value.
            foreach (ElementResult e1 in np.Items)
                if (e1.Visible)
                    if ((e1.ArrayElements != null) && (e1.ArrayElements.Count > 0))
                    {
                        //es wird angenommen, dass nur 1 Paar gesetzt ist!
                        SXmlElement arrayDoc = new SXmlElement("DocumentVariables");
                        AddAttribute("fdt:name", e1.Text, arrayDoc);
                        // Exactly two columns give name/value pairs. Example: columns "Level" and
                        // "Volume" give a header pair, then one pair per row. Both columns must
                        // have the same row count or indexing throws.
                        if (e1.ArrayElements.Count == 2)
                        {
                            // For example, columns Pos and Value with the rows 1/0.5 and 2/0.8
                            // give the pairs Pos–Value, 1–0.5 and 2–0.8.
                            string sArr1 = e1.ArrayElements[0].Text;
                            string sArr2 = e1.ArrayElements[1].Text;
                            SXmlElement dv = new SXmlElement("DocumentVariable");
                            AddAttribute("fdt:name", sArr1, dv);
                            AddAttribute("fdt:display", sArr2, dv);
                            arrayDoc.AddElement(dv);
                            for (int i = 0; i < e1.ArrayElements[0].Rows.Count; i++)
                            {
                                dv = new SXmlElement("DocumentVariable");
                                AddAttribute("fdt:name", e1.ArrayElements[0].Rows[i].Value, dv);
                                AddAttribute("fdt:display", e1.ArrayElements[1].Rows[i].Value, dv);
                                arrayDoc.AddElement(dv);
                            }
                        }
                        else //alle Spalten stehen in eine Tabelle
                        {
                            // With one column or more than two, the header and each row are joined
                            // with " | ". Columns A, B and C with the row 1, 2, 3 give "A | B | C"
                            // and then "1 | 2 | 3", each with an empty name.
                            SXmlElement dv = new SXmlElement("DocumentVariable");
                            string sArr1 = e1.ArrayElements[0].Text;
                            for (int i = 1; i < e1.ArrayElements.Count; i++)
                            {
                                sArr1 += " | ";
                                sArr1 += e1.ArrayElements[i].Text;
                            }
                            AddAttribute("fdt:name", "", dv);
                            AddAttribute("fdt:display", sArr1, dv);

                            arrayDoc.AddElement(dv);
                            // The row count comes from the first column, so every other column
                            // needs at least as many rows.
                            for (int i = 0; i < e1.ArrayElements[0].Rows.Count; i++)
                            {
                                sArr1 = e1.ArrayElements[0].Rows[i].Value;
                                for (int j = 1; j < e1.ArrayElements.Count; j++)
                                {
                                    sArr1 += " | ";
                                    sArr1 += e1.ArrayElements[j].Rows[i].Value;
                                }
                                dv = new SXmlElement("DocumentVariable");
                                AddAttribute("fdt:name", "", dv);
                                AddAttribute("fdt:display", sArr1, dv);
                                arrayDoc.AddElement(dv);
                            }
                        }
                        returnVal.AddElement(arrayDoc);
                    }
                    else if ((e1.Picture != null) && (e1.Picture != ""))
                    {
                        // Pictures become a GraphicReference. path holds the picture name from
                        // nav.Pictures, not a file path.
                        SXmlElement dv = new SXmlElement("GraphicReference");
                        AddAttribute("title", e1.Text, dv);
                        AddAttribute("path", e1.Picture, dv);
                        if ((e1.Description != null) && (e1.Description != ""))
                            AddAttribute("fdt:descriptor", e1.Description, dv);
                        returnVal.AddElement(dv);
                    }
                    else
                    {
                        SXmlElement dv = new SXmlElement("DocumentVariable");
                        AddAttribute("fdt:name", e1.Text, dv);
                        AddAttribute("fdt:display", e1.Value, dv);
                        if ((e1.Description != null) && (e1.Description != ""))
                            AddAttribute("fdt:descriptor", e1.Description, dv);
                        returnVal.AddElement(dv);
                    }

            // Child pages follow the page's own items in the output.
            foreach (NavPage np1 in np.ChildNavPages)
            {
                SXmlElement page = GetDocumentationElements(np1);
                returnVal.AddElement(page);
            }
            return returnVal;
        }
        #endregion
        #region AddAttribute
        /// <summary>
        /// Both name and value are passed through FormatTextForXML before the attribute is set;
        /// every attribute in this class goes through here.
        /// </summary>
        public static void AddAttribute(string sName, string sValue, SXmlElement elem)
        {
            DtmUtil du = new DtmUtil();
            sName = du.FormatTextForXML(sName);
            sValue = du.FormatTextForXML(sValue);
            elem.AddAttribute(sName, sValue);
        }
        #endregion
        #region StartViewer
        public bool StartViewer()
        {
            // Shows the document without saving it.
            return StartViewer(false, "");
        }

        public bool StartViewerAndSaveDocument()
        {
            // Adds /save without a target path.
            return StartViewer(true, "");
        }
        public bool StartViewerAndSaveDocument(string documentPath)
        {
            return StartViewer(true, documentPath);
        }

        /// <summary>
        /// Writes the document to the temp folder and starts the viewer with it. With saveDocument,
        /// "/save" is added and an optional target path with quotes removed. Returns false when no
        /// file could be written.
        /// </summary>
        private bool StartViewer(bool saveDocument, string documentPath)
        {
            Trace.WriteLine("+ StartViewer", "Documentation");
            bool bRetVal = true;

            // The viewer directory comes from the context and also serves as the working
            // directory.
            string sViewerPath = context.ViewerPath;
            // The document is written to the user's temp folder.
            string sShared = Path.GetTempPath();

            #region Write Documentation
            string sDoc = "PrintingDocument.xml";
            // If the default file is locked, for example by a viewer still open, numbered names 00
            // to 99 are tried.
            bool bPrnFile = WriteDocumenation(sDoc, sShared);
            // For example, if the default name and PrintingDocument00.xml are locked but
            // PrintingDocument01.xml can be written, the loop ends with i at 2 and that file is
            // used.
            int i = 0;
            while (!bPrnFile && i < 100)
            {
                sDoc = "PrintingDocument" + i.ToString("00") + ".xml";
                bPrnFile = WriteDocumenation(sDoc, sShared);
                i++;
            }
            // i only reaches 100 after all numbered names failed; a success on the last try (99)
            // leaves i at 100 as well and is reported as a failure.
            if (i >= 100)
            {
                Trace.WriteLine("No free file found for writing Documentation", "Documentation");
                return false;
            }
            #endregion Write Documentation

            Process proc = new Process();
            // The document path is quoted, so a path with spaces arrives as one argument.
            string arg = "\"" + Path.Combine(sShared, sDoc) + "\"";
            if (saveDocument)
            {
                arg += " /save";
                // Quotes are stripped from the target path before it is wrapped in quotes, so it
                // stays a single argument.
                if (documentPath != "")
                    arg += " \"" + documentPath.Replace("\"", "") + "\"";
            }
            proc.StartInfo.Arguments = arg;
            // The viewer is started by file name with the viewer path as working directory.
            proc.StartInfo.FileName = Path.Combine(sViewerPath, "ViewAndPrint.exe");
            proc.StartInfo.WorkingDirectory = sViewerPath;
            Trace.WriteLine(proc.StartInfo.WorkingDirectory, "Viewer WorkingDirectory: ");
            Trace.WriteLine(proc.StartInfo.Arguments, "Viewer Arguments: ");
            bRetVal = proc.Start();
            // proc.ExitCode throws on a process that did not start, so this trace line itself
            // raises.
            if (!bRetVal)
                Trace.WriteLine("StartViewer failed, ExitCode: " + proc.ExitCode, "Documentation");
            Trace.WriteLine("- StartViewer", "Documentation");

            return bRetVal;
        }
        #endregion

        /// <summary>
        /// Chooses the diagnosis builder by device: DISG1 family first, then TOF or hydrostatic,
        /// then the P3 platform, otherwise the generic list below. The order matters because a
        /// DISG1 device could also match a later rule.
        /// </summary>
        private SXmlElement BuildDiagnostic(XmlElement dynInfo, InstanceVariables onlineData)
        {
            Trace.WriteLine("+ BuildDiagnostic", "Documentation");

            bool bMet = false;
            bool bHmp = false;
            bool bDis = false;

            // The device kind comes from the context's device type id here, while the cover uses
            // the SubDeviceType variable.
            ZalvarenSubDeviceId c = new ZalvarenSubDeviceId(context.DeviceTypeId);
            if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
                bMet = true;
            if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Prad6x)
                bHmp = true;
            if (c.FamilyName == "DISG1")
                bDis = true;

            if (bDis)
            {
                Trace.WriteLine("- BuildDiagnostic", "Documentation");
                return BuildDiagnosticDis(dynInfo, onlineData);
            }
            else if (bMet || bHmp)
            {
                Trace.WriteLine("- BuildDiagnostic", "Documentation");
                return BuildDiagnosticMet(dynInfo, onlineData);
            }
            else if (c.Plattform == "P3")
            {
                Trace.WriteLine("- BuildDiagnostic", "Documentation");
                return BuildDiagnosticP3(dynInfo, onlineData);
            }

            SXmlElement returnVal = new SXmlElement("root");

            // One argument with block number 0 is shared by all the status text calls below.
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 0, parList);

            DtmMethodsBase MethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            // Missing lists default to empty for the main and peak lists, but to null for the
            // temperature peak list, which is checked for null below.
            MvItemInfoList mwList = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowList", arg, new MvItemInfoList());
            MvItemInfoList mwListPeak = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowPeakValueList", arg, new MvItemInfoList());
            MvItemInfoList mwListPeakTemp = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowPeakValueTempList", arg, null);
            // Lists that only proTrac devices fill start out empty, so their loops run zero times
            // for other devices.
            MvItemInfoList mwListCnt = new MvItemInfoList();
            MvItemInfoList mwListDig = new MvItemInfoList();
            MvItemInfoList mwListAdd = new MvItemInfoList();
            MvItemInfoList mwListElec = new MvItemInfoList();
            MvItemInfoList mwListAdjRes = new MvItemInfoList();
            // The extra lists only exist for TOA devices; for others they stay empty and the
            // matching cases produce empty pages.
            if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
            {
                // For proTrac devices, a function the method set lacks gives null, and the
                // matching case then throws and drops only that page.
                mwListCnt = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowCountRateList", new DtmMethodArgument(devData, context, dictionary, 0, parList), null);
                mwListDig = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowDigitalInputList", new DtmMethodArgument(devData, context, dictionary, 0, parList), null);
                // This call passes no parameter list, unlike its neighbours.
                mwListAdd = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowAnalogInputList", new DtmMethodArgument(devData, context, dictionary, 0), null);
                mwListElec = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowElectronicList", new DtmMethodArgument(devData, context, dictionary, 0, parList), null);
                mwListAdjRes = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowAdjustResultList", new DtmMethodArgument(devData, context, dictionary, 0, parList), null);
            }

            // The item names pick the case. A name without a case produces no output.
            for (int i = 0; i < mwList.Items.Count; i++)
            {
                string s = "";
                // Each list item is handled in its own try, so one missing dynamic value drops
                // only that entry and the rest continue.
                try
                {
                    switch (((MvItemInfoList)mwList.Items[i]).Name)
                    {
                        #region ERROR, WARNING, MESSAGE
                        case "DeviceState":
                            XmlElement val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + ((MvItemInfoList)mwList.Items[i]).Name + "\"]");
                            if (val != null)
                            {
                                // A device state of "0" means OK; any other value is shown raw
                                // with its status text.
                                if (val.GetAttribute("valueStr") == "0")
                                {
                                    s = "OK";
                                }
                                else
                                {
                                    // A non-zero state shows the formatted value followed by the
                                    // status text for the raw value.
                                    s = val.GetAttribute("valueStrFm") + " " + MethodBas.GetStatusText(arg, val.GetAttribute("valueStr"));
                                }
                            }
                            else
                                s = "---";

                            SXmlElement param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", ((MvItemInfoList)mwList.Items[i]).Name, param2);
                            AddAttribute("Text", ((MvItemInfoList)mwList.Items[i]).Label, param2);
                            AddAttribute("Value", s, param2);
                            // State parameters are added straight to root, so ReadPage files them
                            // under the diagnosis root page.
                            returnVal.AddElement(param2);
                            break;

                        // COMMON, ERROR, WARNING, MESSAGE
                        case "Distance":
                        case "SensorValue":
                        case "Capacitance":
                        case "PaSecVal2":
                        case "FFSecVal2":
                        case "Temperature":
                        case "Current":
                        case "GaugeTemperature":
                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + ((MvItemInfoList)mwList.Items[i]).Name + "\"]");
                            if (val != null)
                            {
                                // Here a non-empty value means OK; an empty value shows the
                                // parameter status text.
                                if (val.GetAttribute("valueStr") != "")
                                    s = "OK";
                                else
                                    s = MethodBas.GetStatusText(arg, val.GetAttribute("parameterStatus"));
                            }
                            else
                                s = "---";

                            SXmlElement param3 = new SXmlElement("Parameter");
                            AddAttribute("Name", ((MvItemInfoList)mwList.Items[i]).Name, param3);
                            AddAttribute("Text", ((MvItemInfoList)mwList.Items[i]).Label, param3);
                            AddAttribute("Value", s, param3);
                            returnVal.AddElement(param3);
                            break;

                        // PA-Ausgang 1 oder 2, nur bei Messumformer-Version Profibus PA/FF/MODBUS
                        case "PaOut1":
                        case "PaOut2":
                            // Each output gets its own page with a status row, a substatus row and
                            // four alarm rows.
                            SXmlElement page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            #region Ausgang
                            string sNo = "";
                            // For example, PaOut2 gives sNo "2" and reads PaOutState2 and
                            // PaFb2HiHiAlarm, while PaOut1 gives "" and reads PaOutState and
                            // PaFbHiHiAlarm.
                            if (((MvItemInfoList)mwList.Items[i]).Name.EndsWith("2")) //dann war es der PA Ausgang 2
                                sNo = "2";
                            // PaOut1 uses the names without a number and PaOut2 those with suffix
                            // "2". A missing state node throws and the page is dropped.
                            val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PaOutState{0}\"]", sNo));

                            string stat = "";
                            string sUnter = "";
                            string sHi = "";
                            string sHhi = "";
                            string sLo = "";
                            string sLLo = "";
                            // An empty state value shows "---" in all six rows, and the alarm
                            // nodes are not read.
                            if (val.GetAttribute("valueStr") != "")
                            {
                                int ii = DtmMethodsBase.IntParse(val.GetAttribute("valueStr"));
                                // A state of 128 gets a dictionary text; other states are shown in
                                // hex, for example 64 becomes "0x40".
                                if (ii == 128)
                                    s = arg.Dictionary.Text("5");
                                else
                                    s = "0x" + ii.ToString("X");

                                // Quality and substatus are both derived from the same raw state
                                // value.
                                stat = MethodBas.PaOutStatusQualityText(arg, val.GetAttribute("valueStr"));
                                sUnter = MethodBas.PaOutStatusSubstatusText(arg, val.GetAttribute("valueStr"));

                                // Alarm values are shown raw. A missing alarm node ends the case
                                // in the catch, and the whole page is dropped.
                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}HiHiAlarm\"]", sNo));
                                sHhi = val.GetAttribute("valueStr");
                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}HiAlarm\"]", sNo));
                                sHi = val.GetAttribute("valueStr");
                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}LoAlarm\"]", sNo));
                                sLo = val.GetAttribute("valueStr");
                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}LoLoAlarm\"]", sNo));
                                sLLo = val.GetAttribute("valueStr");
                            }
                            else
                            {
                                stat = "---";
                                sUnter = "---";
                                sHi = "---";
                                sHhi = "---";
                                sLo = "---";
                                sLLo = "---";
                            }

                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "Status", param2);
                            AddAttribute("Text", dictionary.Text("3854"), param2);
                            AddAttribute("Value", stat, param2);
                            page.AddElement(param2);

                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "Unterstatus", param2);
                            AddAttribute("Text", dictionary.Text("1292"), param2);
                            AddAttribute("Value", sUnter, param2);
                            page.AddElement(param2);

                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "HI-HI-Alarm", param2);
                            AddAttribute("Text", dictionary.Text("3509"), param2);
                            AddAttribute("Value", sHhi, param2);
                            page.AddElement(param2);

                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "HI-Alarm", param2);
                            AddAttribute("Text", dictionary.Text("3510"), param2);
                            AddAttribute("Value", sHi, param2);
                            page.AddElement(param2);

                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "Lo-Alarm", param2);
                            AddAttribute("Text", dictionary.Text("3511"), param2);
                            AddAttribute("Value", sLo, param2);
                            page.AddElement(param2);

                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "Lo-Lo-Alarm", param2);
                            AddAttribute("Text", dictionary.Text("3512"), param2);
                            AddAttribute("Value", sLLo, param2);
                            page.AddElement(param2);
                            #endregion Ausgang
                            returnVal.AddElement(page);
                            break;

                        // PeakValues
                        case "PeakValues":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            for (int j = 0; j < mwListPeak.Items.Count; j++)
                            {
                                val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + ((MvItemInfoList)mwListPeak.Items[j]).Name + "\"]");
                                if (val != null)
                                {
                                    // Value preference: the formatted value with its unit,
                                    // otherwise the raw value with its unit, otherwise "---".
                                    if (val.GetAttribute("valueStrFm") != "")
                                        s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                    else if (val.GetAttribute("valueStr") != "")
                                        s = val.GetAttribute("valueStr") + " " + val.GetAttribute("unitStr");
                                    else
                                        s = "---";
                                }
                                else
                                    s = "---";

                                // Rows appear only for items that have a parameter definition, and
                                // the label comes from its LabelId.
                                Parameter dvItem =
                                    parList.Items.GetItemByName(((MvItemInfoList)mwListPeak.Items[j]).Name);
                                if (dvItem != null)
                                {
                                    string label = dictionary.Text((string)dvItem.GetPropertyValue("LabelId", 0));
                                    param2 = new SXmlElement("Parameter");
                                    // GetAttribute returns an empty string, not null, for a
                                    // missing attribute, so the null check never takes the
                                    // fallback name.
                                    if (val == null)
                                        AddAttribute("Name", dvItem.Name + j.ToString("00"), param2);
                                    else
                                        if (val.GetAttribute("name") == null)
                                            AddAttribute("Name", dvItem.Name + j.ToString("00"), param2);
                                        else
                                            AddAttribute("Name", val.GetAttribute("name"), param2);

                                    AddAttribute("Text", label, param2);
                                    AddAttribute("Value", s, param2);
                                    page.AddElement(param2);
                                }
                            }

                            // The page is added even when no item had a parameter definition.
                            returnVal.AddElement(page);
                            break;

                        case "PeakValuesTemp":
                            // Without a temperature peak list, no page is made for this item.
                            if (mwListPeakTemp != null)
                            {
                                page = new SXmlElement("Page");
                                AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                                AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                                for (int j = 0; j < mwListPeakTemp.Items.Count; j++)
                                {
                                    val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + ((MvItemInfoList)mwListPeakTemp.Items[j]).Name + "\"]");
                                    if (val != null)
                                    {
                                        if (val.GetAttribute("valueStrFm") != "")
                                            s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                        else if (val.GetAttribute("valueStr") != "")
                                            s = val.GetAttribute("valueStr") + " " + val.GetAttribute("unitStr");
                                        else
                                            s = "---";
                                    }
                                    else
                                        s = "---";

                                    Parameter dvItem =
                                        parList.Items.GetItemByName(((MvItemInfoList)mwListPeakTemp.Items[j]).Name);
                                    if (dvItem != null)
                                    {
                                        string label = dictionary.Text((string)dvItem.GetPropertyValue("LabelId", 0));
                                        param2 = new SXmlElement("Parameter");
                                        if (val == null)
                                            AddAttribute("Name", dvItem.Name + j.ToString("00"), param2);
                                        else
                                            if (val.GetAttribute("name") == null)
                                                AddAttribute("Name", dvItem.Name + j.ToString("00"), param2);
                                            else
                                                AddAttribute("Name", val.GetAttribute("name"), param2);

                                        AddAttribute("Text", label, param2);
                                        AddAttribute("Value", s, param2);
                                        page.AddElement(param2);
                                    }
                                }

                                returnVal.AddElement(page);
                            }
                            break;

                        // DeviceInfo
                        case "DeviceInfo":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            ZalvarenSubDeviceId ssd = new ZalvarenSubDeviceId(context.DeviceTypeId);

                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", VariablesAccess.GetName("DeviceName"), param2);
                            AddAttribute("Text", dictionary.Text("31360"), param2);
                            AddAttribute("Value", VariablesAccess.GetValue("DeviceName"), param2);
                            page.AddElement(param2);
                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", VariablesAccess.GetName("Serialnumber"), param2);
                            AddAttribute("Text", dictionary.Text("1099"), param2);
                            AddAttribute("Value", VariablesAccess.GetValue("Serialnumber"), param2);
                            page.AddElement(param2);
                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "fw-version", param2);
                            AddAttribute("Text", dictionary.Text("2223"), param2);
                            // The firmware text comes from the method set, as on the cover.
                            AddAttribute("Value", MethodBas.GetFirmwareVersionAscii(arg), param2);
                            page.AddElement(param2);
                            if (ssd.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                                ssd.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif ||
                                ssd.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs)
                            {
                                // The unit code of MeasRangeMax, with 7 as the default, is used
                                // for both the min and the max row.
                                Parameter plicsPar = parList.Items.GetItemByName("MeasRangeMax");

                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", VariablesAccess.GetName("MeasRangeMin"), param2);
                                AddAttribute("Text", dictionary.Text("1090"), param2);
                                AddAttribute("Value",
                                             VariablesAccess.GetValue("MeasRangeMin") + " " +
                                             DtmMethodsBase.UnitString((int)plicsPar.GetPropertyValue("UnitCode", 7), "VVO2"),
                                             param2);
                                page.AddElement(param2);
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", VariablesAccess.GetName("MeasRangeMax"), param2);
                                AddAttribute("Text", dictionary.Text("1091"), param2);
                                AddAttribute("Value",
                                             VariablesAccess.GetValue("MeasRangeMax") + " " +
                                             DtmMethodsBase.UnitString((int)plicsPar.GetPropertyValue("UnitCode", 7), "VVO2"),
                                             param2);
                                page.AddElement(param2);
                            }
                            if (ssd.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                                ssd.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                            {
                                // MeasurementType 3 and 2 pick dictionary texts. Any other value
                                // shows "---".
                                s = "---";
                                if (arg.Variables.GetVariable("MeasurementType").ValueStr == "3")
                                    s = dictionary.Text("84");
                                else if (arg.Variables.GetVariable("MeasurementType").ValueStr == "2")
                                    s = dictionary.Text("85");

                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", VariablesAccess.GetName("MeasurementType"), param2);
                                AddAttribute("Text", dictionary.Text("dev3_sId_127"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);
                            }

                            returnVal.AddElement(page);
                            break;

                        #endregion ERROR, WARNING, MESSAGE
                        #region INFO

                        // HART-Status, nur bei HART-Kommunikation 
                        case "HartDeviceState":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            // Each of the 8 bits of the HART device state becomes one row, highest
                            // bit first. Example: 5 = 00000101 gives "1" in rows 5 and 7.
                            // byte.Parse throws for values above 255 or text that is not a number.
                            string[] arr = new string[8];
                            // The labels are ordered to match arr, where index 0 holds the highest
                            // bit.
                            string[] arrS = new string[8]{ dictionary.Text("3625"),
                                                            dictionary.Text("3626"),
                                                            dictionary.Text("3627"),
                                                            dictionary.Text("3628"),
                                                            dictionary.Text("3629"),
                                                            dictionary.Text("3630"),
                                                            dictionary.Text("3631"),
                                                            dictionary.Text("3632")};
                            s = "---";
                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"HartDeviceState\"]");
                            if (val != null)
                            {
                                if (val.GetAttribute("valueStr") != "")
                                    s = val.GetAttribute("valueStrFm");
                                else
                                    s = "---";
                            }
                            else
                                s = "---";

                            if (s != "---")
                            {
                                byte b = byte.Parse(s);

                                for (int j = 0; j < 8; j++)
                                {
                                    if ((b & (1 << j)) != 0)
                                        arr[7 - j] = "1";
                                    else
                                        arr[7 - j] = "0";
                                }
                            }
                            else
                            {
                                for (int j = 0; j < 8; j++)
                                    arr[7 - j] = "---";
                            }

                            // Row names are the item name plus two digits, from HartDeviceState00
                            // to HartDeviceState07.
                            for (int j = 0; j < 8; j++)
                            {
                                SXmlElement param = new SXmlElement("Parameter");
                                AddAttribute("Name", ((MvItemInfoList)mwList.Items[i]).Name + j.ToString("00"), param);
                                AddAttribute("Text", arrS[j], param);
                                AddAttribute("Value", arr[j], param);
                                page.AddElement(param);
                            }

                            returnVal.AddElement(page);
                            break;

                        // Totalizer
                        case "Totalizer":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            // Totalizer values are read from DynVal entries with fixed names. A
                            // missing entry still gives a row, with a fixed name and "---".
                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"TotalizerComplete\"]");
                            param2 = new SXmlElement("Parameter");
                            if (val != null)
                            {
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("dev3_sId_55"), param2);
                                AddAttribute("Value", val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr"), param2);
                            }
                            else
                            {
                                AddAttribute("Name", "TotalUnitCounter", param2);
                                AddAttribute("Text", dictionary.Text("dev3_sId_55"), param2);
                                AddAttribute("Value", "---", param2);
                            }
                            page.AddElement(param2);

                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"TotalizerPart\"]");
                            param2 = new SXmlElement("Parameter");
                            if (val != null)
                            {
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("dev3_sId_57"), param2);
                                AddAttribute("Value", val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr"), param2);
                            }
                            else
                            {
                                AddAttribute("Name", "SubtotalCounter", param2);
                                AddAttribute("Text", dictionary.Text("dev3_sId_57"), param2);
                                AddAttribute("Value", "---", param2);
                            }
                            page.AddElement(param2);

                            returnVal.AddElement(page);
                            break;

                        // AdjustResult
                        case "AdjustResult":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            // The list is empty for devices other than proTrac, which then get an
                            // empty page.
                            for (int j = 0; j < mwListAdjRes.Items.Count; j++)
                            {
                                Parameter dev =
                                    parList.Items.GetItemByName(((MvItemInfoList)mwListAdjRes.Items[j]).Name);
                                if (dev != null)
                                {
                                    string label = dictionary.Text((string)dev.GetPropertyValue("LabelId", 0));
                                    s = "";
                                    switch (((MvItemInfoList)mwListAdjRes.Items[j]).Name)
                                    {
                                        case "DeltaI":
                                            {
                                                // Adjust results are formatted per name; names not
                                                // listed keep an empty value but still get a row.
                                                double dbl = devData.GetVariable("DeltaI").ValueDbl;
                                                // For example, 1.234 becomes "1.23 %".
                                                s = dbl.ToString("0.00") + " %";
                                                break;
                                            }
                                        case "AdjDensityAbsCoeff":
                                            {
                                                double dbl = devData.GetVariable("AdjDensityAbsCoeff").ValueDbl;
                                                s = dbl.ToString("0.00") + " %";
                                                break;
                                            }
                                        case "NullCountRate":
                                            {
                                                val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"NullCountRate\"]");
                                                // The count rate value is joined with the unit text
                                                // for code 240.
                                                s = val.GetAttribute("valueStrFm") + " " + DtmMethodsBase.UnitString(240, "VVO2");
                                                break;
                                            }
                                        case "CorrelationCoeff":
                                            {
                                                double dbl = devData.GetVariable("CorrelationCoeff").ValueDbl;
                                                // Three decimals: 0.98765 becomes "0.988".
                                                s = dbl.ToString("0.000");
                                                break;
                                            }
                                        case "VaporCorrectionFactor":
                                            {
                                                double dbl = devData.GetVariable("VaporCorrectionFactor").ValueDbl;
                                                s = dbl.ToString("0.000");
                                                break;
                                            }
                                        case "VaporGain":
                                            {
                                                val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"VaporGain\"]");
                                                s = val.GetAttribute("valueStrFm");
                                                break;
                                            }
                                        case "PointLevelLowerSwitchingPoint":
                                            {
                                                double dbl = devData.GetVariable("PointLevelLowerSwitchingPoint").ValueDbl;
                                                // Rounded to whole numbers: 1523.6 becomes "1524
                                                // ct/s".
                                                s = dbl.ToString("0") + " ct/s";
                                                break;
                                            }
                                        case "PointLevelUpperSwitchingPoint":
                                            {
                                                double dbl = devData.GetVariable("PointLevelUpperSwitchingPoint").ValueDbl;
                                                s = dbl.ToString("0") + " ct/s";
                                                break;
                                            }
                                    }
                                    param2 = new SXmlElement("Parameter");
                                    AddAttribute("Name", dev.Name, param2);
                                    AddAttribute("Text", label, param2);
                                    AddAttribute("Value", s, param2);
                                    page.AddElement(param2);
                                }
                            }

                            returnVal.AddElement(page);
                            break;

                        //CountRate
                        case "CountRate":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);
                            for (int j = 0; j < mwListCnt.Items.Count; j++)
                            {
                                Parameter dev =
                                    parList.Items.GetItemByName(((MvItemInfoList)mwListCnt.Items[j]).Name);
                                if (dev != null)
                                {
                                    string str = "";
                                    // Count-rate rows are chosen by position j, not by name, so
                                    // the device list order must be PMT rate, decay compensation,
                                    // standardization.
                                    switch (j)
                                    {
                                        case 0:
                                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"CountRatePMT\"]");
                                            s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                            str = dictionary.Text("dev3_sId_345");
                                            break;
                                        case 1:
                                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"DecayCompensationFactor\"]");
                                            s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                            str = dictionary.Text("dev3_sId_346");
                                            break;
                                        case 2:
                                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"StandardizationFactor\"]");
                                            s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                            str = dictionary.Text("dev3_sId_347");
                                            break;
                                    }
                                    // The row text comes from the dictionary by position, not from
                                    // the parameter label. A position above 2 gives an empty text.
                                    param2 = new SXmlElement("Parameter");
                                    AddAttribute("Name", dev.Name, param2);
                                    AddAttribute("Text", str, param2);
                                    AddAttribute("Value", s, param2);
                                    page.AddElement(param2);
                                }
                            }

                            returnVal.AddElement(page);
                            break;

                        //DigitalInput
                        case "DigitalInput":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            // Digital inputs are only filled for ProTrac functions; other devices
                            // get an empty page.
                            if (MethodBas is ProTracFunctions)//nur bei ProTrac abfragen..
                            {
                                // The frequency row and the switching row each appear only when
                                // the device uses that input mode.
                                if (((ProTracFunctions)MethodBas).IsDigitalInputFrequencyUsed(arg))
                                {
                                    val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"DigitalIn\"]");
                                    param2 = new SXmlElement("Parameter");
                                    AddAttribute("Name", val.Name, param2);
                                    AddAttribute("Text", dictionary.Text("dev3_sId_350"), param2);
                                    AddAttribute("Value", val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr"), param2);
                                    page.AddElement(param2);
                                }

                                if (((ProTracFunctions)MethodBas).IsDigitalInputSwitchingUsed(arg))
                                {
                                    val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"DigitalInBool\"]");
                                    // A formatted value of "0" picks one dictionary text, and
                                    // anything else picks the other.
                                    s = dictionary.Text("dev2_sId_183");
                                    if (val.GetAttribute("valueStrFm") != "0")
                                        s = dictionary.Text("dev2_sId_182");
                                    param2 = new SXmlElement("Parameter");
                                    AddAttribute("Name", val.Name, param2);
                                    AddAttribute("Text", dictionary.Text("dev3_sId_349"), param2);
                                    AddAttribute("Value", s + " " + val.GetAttribute("unitStr"), param2);
                                    page.AddElement(param2);
                                }
                            }

                            returnVal.AddElement(page);
                            break;

                        //Analog-Input
                        case "AnalogIn":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            // AnalogIn reads one fixed DynVal entry. If it is missing, the page is
                            // dropped.
                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"AnalogIn\"]");
                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", val.Name, param2);
                            AddAttribute("Text", dictionary.Text("dev2_sId_97"), param2);
                            AddAttribute("Value", val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr"), param2);
                            page.AddElement(param2);

                            returnVal.AddElement(page);
                            break;

                        //Elektronic
                        case "Electronic":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", ((MvItemInfoList)mwList.Items[i]).Label, page);
                            AddAttribute("PageName", ((MvItemInfoList)mwList.Items[i]).Name, page);

                            for (int j = 0; j < mwListElec.Items.Count; j++)
                            {
                                Parameter dev =
                                    parList.Items.GetItemByName(((MvItemInfoList)mwListElec.Items[j]).Name);
                                if (dev != null)
                                {
                                    string label = dictionary.Text((string)dev.GetPropertyValue("LabelId", 0));
                                    s = "";
                                    double dT = 0;
                                    // Electronic rows are matched by position: 0 gauge
                                    // temperature, 1 calibrated PMT voltage, 2 actual PMT voltage.
                                    switch (j)
                                    {
                                        case 0:
                                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"GaugeTemperature\"]");
                                            s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                            break;
                                        case 1:
                                            dT = devData.GetVariable("PmtVoltageCalibration").ValueDbl;
                                            // For example, 12.345 becomes "12.35 " followed by the
                                            // unit text for code 58.
                                            s = dT.ToString("0.00") + " ";
                                            s += DtmMethodsBase.UnitString(58, "VVO2");
                                            break;
                                        case 2:
                                            dT = devData.GetVariable("PmtVoltageActual").ValueDbl;
                                            s = dT.ToString("0.00") + " ";
                                            s += DtmMethodsBase.UnitString(58, "VVO2");
                                            break;
                                    }
                                    param2 = new SXmlElement("Parameter");
                                    AddAttribute("Name", dev.Name, param2);
                                    AddAttribute("Text", label, param2);
                                    AddAttribute("Value", s, param2);
                                    page.AddElement(param2);
                                }
                            }

                            returnVal.AddElement(page);
                            break;
                        #endregion INFO
                    }
                }
                catch (Exception exp)
                {
                    // Each failing item is traced with its name, and the loop continues with the
                    // next item.
                    Trace.WriteLine("BuildDiagnostic Error in case \"" + ((MvItemInfoList)mwList.Items[i]).Name + "\": " + exp.Message, "Documentation");
                }
            }

            Trace.WriteLine("- BuildDiagnostic", "Documentation");
            return returnVal;
        }

        /// <summary>
        /// Diagnosis for TOF and hydrostatic devices: one page per block, filled by the block
        /// ContentType. A null list gives an empty root.
        /// </summary>
        private SXmlElement BuildDiagnosticMet(XmlElement dynInfo, InstanceVariables onlineData)
        {
            Trace.WriteLine("+ BuildDiagnosticMet", "Documentation");
            SXmlElement returnVal = new SXmlElement("root");
            SXmlElement param;
            XmlElement val;
            string s = "";

            DtmMethodsBase MethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            // Diagnosewerte
            MvItemInfoList mwList = (MvItemInfoList)MethodBas.InvokeFunction("DiagValuePageList", new DtmMethodArgument(onlineData, context, dictionary, 0, parList), null);
            // Without a page list the diagnosis is an empty root.
            if (mwList == null)
                return returnVal;

            for (int i = 0; i < mwList.Blocks.Count; i++)
            {
                try
                {
                    //Argumente des FDT-Aufrufs gehen auf die Argumente der Such-Funktion! Deshalb hier Argumente neu bestücken.
                    DtmMethodArgument arg = new DtmMethodArgument(onlineData, context, dictionary, mwList.Blocks[i].ItemNo, parList);

                    SXmlElement page = new SXmlElement("Page");
                    AddAttribute("Label", mwList.Blocks[i].Label, page);
                    AddAttribute("PageName", mwList.Blocks[i].Name, page);

                    string pageType = mwList.Blocks[i].ContentType;
                    // Every block gets a page, which is added after the switch. Block types
                    // without a case, and EventLog or SystemFiles, give empty pages.
                    switch (pageType)
                    {
                        case "DeviceStatus":
                            for (int j = 0; j < mwList.Blocks[i].Items.Count; j++)
                            {
                                // s is reset for each item, so an item whose ContentType matches
                                // none of the four checks shows an empty value.
                                s = "";
                                MvItemInfo item = mwList.Blocks[i].Items[j];
                                if (((MvItemInfoList)item).ContentType == "Variable")
                                {
                                    InstanceVariable iv;
                                    // An empty BlockType looks the variable up by name only.
                                    // Otherwise the block type and the block number are used as
                                    // well.
                                    if (item.BlockType == "")
                                        iv = onlineData.GetVariable(((MvItemInfoList)item).Name);
                                    else
                                        iv = onlineData.GetVariable(((MvItemInfoList)item).Name, item.BlockType, item.BlockNo);
                                    Parameter par = parList.Items.GetItemByName(((MvItemInfoList)item).Name);
                                    if (iv != null)
                                        s = DocumentationUtil.FormattedVariableValue(iv, context, devData, par, dictionary, item.BlockNo, item.BlockType);
                                    else
                                        s = "---";
                                }
                                if (((MvItemInfoList)item).ContentType == "Status")
                                {
                                    val = (XmlElement)dynInfo.SelectSingleNode(((MvItemInfoList)item).Name);
                                    if (val != null)
                                        if (val.GetAttribute("valueStr") != "")
                                        {
                                            // A status shows the formatted value, a colon and the
                                            // status text.
                                            string status = MethodBas.GetStatusText(arg, val.GetAttribute("valueStr"));
                                            s = val.GetAttribute("valueStrFm") + ": " + status;
                                        }
                                        else
                                            s = "---";
                                    else
                                        s = "---";
                                }
                                if (((MvItemInfoList)item).ContentType == "Value")
                                {
                                    val = (XmlElement)dynInfo.SelectSingleNode(((MvItemInfoList)item).Name);
                                    if (val != null)
                                        s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                    else
                                        s = "---";
                                }
                                if (((MvItemInfoList)item).ContentType == "Const")
                                    s = item.ValueText;

                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", ((MvItemInfoList)item).Name, param);
                                AddAttribute("Text", ((MvItemInfoList)item).Label, param);
                                AddAttribute("Value", s, param);
                                page.AddElement(param);
                            }
                            break;
                        case "MeasLoop":
                            for (int j = 0; j < mwList.Blocks[i].Items.Count; j++)
                            {
                                MvItemInfo item = mwList.Blocks[i].Items[j];
                                if (((MvItemInfoList)item).ContentType == "Variable")
                                {
                                    // arg was built from onlineData, so MeasLoop variables come
                                    // from the online data.
                                    InstanceVariable iv = arg.Variables.GetVariable(((MvItemInfoList)item).Name, item.BlockType, item.BlockNo);
                                    if (iv != null)
                                        s = iv.ValueStr;
                                    else
                                        s = "---";
                                }
                                else if (((MvItemInfoList)item).ContentType == "Const")
                                    s = item.ValueText;
                                else if (((MvItemInfoList)item).ContentType == "Value")
                                {
                                    val = (XmlElement)dynInfo.SelectSingleNode(((MvItemInfoList)item).Name);
                                    if (val != null)
                                    {
                                        string unit = val.GetAttribute("unitStr");
                                        s = val.GetAttribute("valueStrFm") + " " + unit;
                                    }
                                    else
                                        s = "---";
                                }
                                else if (((MvItemInfoList)item).ContentType == "SensorSTATUS")
                                {
                                    val = (XmlElement)dynInfo.SelectSingleNode(((MvItemInfoList)item).Name);
                                    if (val != null)
                                    {
                                        // An empty text from NamurStatusText falls back to a
                                        // dictionary text.
                                        s = MethodBas.NamurStatusText(arg, val.GetAttribute("valueStr"));
                                        if (s == "")
                                            s = arg.Dictionary.Text("5");
                                    }
                                    else
                                        s = "---";
                                }
                                else
                                {
                                    // Any other content type is handled as a status.
                                    val = (XmlElement)dynInfo.SelectSingleNode(((MvItemInfoList)item).Name);
                                    if (val != null)
                                    {
                                        string status = MethodBas.GetStatusText(arg, val.GetAttribute("valueStr"));
                                        s = val.GetAttribute("valueStrFm") + ": " + status;
                                    }
                                    else
                                        s = "---";
                                }

                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", ((MvItemInfoList)item).Name, param);
                                AddAttribute("Text", ((MvItemInfoList)item).Label, param);
                                AddAttribute("Value", s, param);
                                page.AddElement(param);
                            }
                            break;
                        case "NetworkInfo":
                        case "NetInfo":
                            for (int j = 0; j < mwList.Blocks[i].Items.Count; j++)
                            {
                                MvItemInfo item = mwList.Blocks[i].Items[j];
                                // Network info shows the formatted values only, without a unit.
                                val = (XmlElement)dynInfo.SelectSingleNode(((MvItemInfoList)item).Name);
                                if (val != null)
                                    s = val.GetAttribute("valueStrFm");
                                else
                                    s = "---";

                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", ((MvItemInfoList)item).Name, param);
                                AddAttribute("Text", ((MvItemInfoList)item).Label, param);
                                AddAttribute("Value", s, param);
                                page.AddElement(param);
                            }
                            break;
                        case "NetStatistics":
                            param = new SXmlElement("Parameter");
                            SXmlElement tableParam = param;
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", param);
                            AddAttribute("Text", mwList.Blocks[i].Label, param);

                            SXmlElement table = new SXmlElement("Table");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", table);
                            AddAttribute("Visible", true.ToString(), table);

                            SXmlElement col1 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col1", col1);
                            AddAttribute("Text", dictionary.Text("dev2_sId_265"), col1);

                            SXmlElement col2 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col2", col2);
                            AddAttribute("Text", dictionary.Text("3516"), col2);

                            SXmlElement col3 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col3", col3);
                            AddAttribute("Text", dictionary.Text("Dev2_sId_510"), col3);

                            // Row numbering starts at 1 and only advances for nodes that have a
                            // valueStr.
                            int iCount = 1;

                            // Net statistics values are "a/b/c"; the first two parts go to the
                            // table, and anything that does not have exactly three parts shows
                            // "---".
                            foreach (XmlNode xn1 in dynInfo.SelectNodes("*/NET_STATISTIK/*"))
                            {
                                XmlNode valAttr = xn1.Attributes.GetNamedItem("valueStr");
                                if (valAttr != null)
                                {
                                    string value = valAttr.Value;
                                    // For example, "120/3/0" gives 120 in the second column and 3
                                    // in the third. "120/3" keeps "---" in both.
                                    string[] arrs = value.Split(new char[1] { '/' });
                                    string[] arr = new string[3] { "---", "---", "---" };

                                    arr[0] = xn1.Attributes.GetNamedItem("label").Value;
                                    if (arrs.Length == 3)
                                    {
                                        arr[1] = arrs[0];
                                        arr[2] = arrs[1];
                                    }

                                    param = new SXmlElement("Parameter");
                                    AddAttribute("Name", mwList.Blocks[i].Name + "Col1Row" + iCount, param);
                                    AddAttribute("Text", arr[0], param);
                                    // The first column shows the node label as its value, and all
                                    // three rows carry the label as their text.
                                    AddAttribute("Value", arr[0], param);
                                    col1.AddElement(param);
                                    param = new SXmlElement("Parameter");
                                    AddAttribute("Name", mwList.Blocks[i].Name + "Col2Row" + iCount, param);
                                    AddAttribute("Text", arr[0], param);
                                    AddAttribute("Value", arr[1], param);
                                    col2.AddElement(param);
                                    param = new SXmlElement("Parameter");
                                    AddAttribute("Name", mwList.Blocks[i].Name + "Col3Row" + iCount, param);
                                    AddAttribute("Text", arr[0], param);
                                    AddAttribute("Value", arr[2], param);
                                    col3.AddElement(param);

                                    iCount++;
                                }
                            }

                            table.AddElement(col1);
                            table.AddElement(col2);
                            table.AddElement(col3);
                            // If no statistics node was found, the empty table is attached to the
                            // Parameter made at the start of the case.
                            tableParam.AddElement(table);
                            page.AddElement(tableParam);
                            break;
                        case "Statistics":
                            param = new SXmlElement("Parameter");
                            tableParam = param;
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", param);
                            AddAttribute("Text", mwList.Blocks[i].Label, param);

                            table = new SXmlElement("Table");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", table);
                            AddAttribute("Visible", true.ToString(), table);

                            col1 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col1", col1);
                            AddAttribute("Text", dictionary.Text("4342"), col1);

                            col2 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col2", col2);
                            AddAttribute("Text", dictionary.Text("3516"), col2);

                            col3 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col3", col3);
                            AddAttribute("Text", dictionary.Text("6451"), col3);

                            // Statistics nodes sit one level down, each under a parent whose name
                            // ends in three digits.
                            foreach (XmlNode xn1 in dynInfo.SelectNodes("*/STATISTIK"))
                            {
                                // The row index is the last three characters of the parent element
                                // name. Example: a parent named "SB_012" gives 12.
                                int index = int.Parse(xn1.ParentNode.Name.Substring(xn1.ParentNode.Name.Length - 3));

                                string value = xn1.Attributes.GetNamedItem("valueStr").Value;
                                string[] arrs = value.Split(new char[1] { '/' });
                                // The first cell starts empty, and the label then replaces it.
                                string[] arr = new string[3]{ "",
                                                                "---",
                                                                "---" };

                                arr[0] = xn1.Attributes.GetNamedItem("label").Value;
                                if (arrs.Length == 3)
                                {
                                    arr[1] = arrs[0];
                                    // Unlike net statistics, this case takes parts 0 and 2.
                                    arr[2] = arrs[2];
                                }

                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col1Row" + index, param);
                                // The row text is the index. A parent named SB_012 gives Col1Row12
                                // with the text 12.
                                AddAttribute("Text", index.ToString(), param);
                                AddAttribute("Value", arr[0], param);
                                col1.AddElement(param);
                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col2Row" + index, param);
                                AddAttribute("Text", index.ToString(), param);
                                AddAttribute("Value", arr[1], param);
                                col2.AddElement(param);
                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col3Row" + index, param);
                                AddAttribute("Text", index.ToString(), param);
                                AddAttribute("Value", arr[2], param);
                                col3.AddElement(param);
                            }

                            table.AddElement(col1);
                            table.AddElement(col2);
                            table.AddElement(col3);
                            tableParam.AddElement(table);
                            page.AddElement(tableParam);
                            break;
                        // These blocks add an empty page only.
                        case "EventLog":
                        case "SystemFiles":
                            break;
                        case "SignalValue":
                            // The signal value node is named after the block.
                            val = (XmlElement)dynInfo.SelectSingleNode(mwList.Blocks[i].Name);
                            if (val != null)
                            {
                                // The signal value is shown only when status is "0", as an integer
                                // followed directly by the unit without a space.
                                int iMv = DtmMethodsBase.IntParse(val.GetAttribute("valueStr"));
                                // For example, valueStr 42 with status 0 and unitStr "x" gives
                                // "42x". Any other status gives "---".
                                if (val.GetAttribute("status") == "0")
                                    s = iMv.ToString() + val.GetAttribute("unitStr");
                                else
                                    s = "---";
                            }
                            else
                                s = "---";

                            param = new SXmlElement("Parameter");
                            AddAttribute("Name", mwList.Blocks[i].Name, param);
                            AddAttribute("Text", mwList.Blocks[i].Label, param);
                            AddAttribute("Value", s, param);
                            page.AddElement(param);
                            break;
                        case "ModbusStatistics":
                            param = new SXmlElement("Parameter");
                            tableParam = param;
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", param);
                            AddAttribute("Text", mwList.Blocks[i].Label, param);

                            table = new SXmlElement("Table");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", table);
                            AddAttribute("Visible", true.ToString(), table);

                            col1 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col1", col1);
                            AddAttribute("Text", dictionary.Text("dev3_sId_111028_105805"), col1);

                            col2 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col2", col2);
                            AddAttribute("Text", dictionary.Text("Dev2_sId_510"), col2);

                            col3 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col3", col3);
                            AddAttribute("Text", dictionary.Text("6451"), col3);

                            // Three fixed protocol rows. A missing node throws, and the whole page
                            // is lost.
                            for (int j = 1; j <= 3; j++)
                            {
                                // Each row starts with an empty label and "---" values before the
                                // case fills them in.
                                string[] arr = new string[3] { "", "---", "---" };
                                switch (j)
                                {
                                    case 1:
                                        arr[0] = "Modbus ASCII";
                                        val = (XmlElement)dynInfo.SelectSingleNode("SB_001/MODBUS_STATISTIK/MODBUS_ASCII_CORRECT");
                                        arr[1] = val.Attributes.GetNamedItem("valueStr").Value;
                                        val = (XmlElement)dynInfo.SelectSingleNode("SB_001/MODBUS_STATISTIK/MODBUS_ASCII_FAILED");
                                        arr[2] = val.Attributes.GetNamedItem("valueStr").Value;
                                        break;
                                    case 2:
                                        arr[0] = "Modbus RTU";
                                        val = (XmlElement)dynInfo.SelectSingleNode("SB_001/MODBUS_STATISTIK/MODBUS_RTU_CORRECT");
                                        arr[1] = val.Attributes.GetNamedItem("valueStr").Value;
                                        val = (XmlElement)dynInfo.SelectSingleNode("SB_001/MODBUS_STATISTIK/MODBUS_RTU_FAILED");
                                        arr[2] = val.Attributes.GetNamedItem("valueStr").Value;
                                        break;
                                    case 3:
                                        arr[0] = "Levelmaster";
                                        val = (XmlElement)dynInfo.SelectSingleNode("SB_001/MODBUS_STATISTIK/LEVELMASTER_CORRECT");
                                        arr[1] = val.Attributes.GetNamedItem("valueStr").Value;
                                        val = (XmlElement)dynInfo.SelectSingleNode("SB_001/MODBUS_STATISTIK/LEVELMASTER_FAILED");
                                        arr[2] = val.Attributes.GetNamedItem("valueStr").Value;
                                        break;
                                }

                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col1Row" + j, param);
                                AddAttribute("Text", arr[0], param);
                                AddAttribute("Value", arr[0], param);
                                col1.AddElement(param);
                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col2Row" + j, param);
                                AddAttribute("Text", arr[0], param);
                                AddAttribute("Value", arr[1], param);
                                col2.AddElement(param);
                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col3Row" + j, param);
                                AddAttribute("Text", arr[0], param);
                                AddAttribute("Value", arr[2], param);
                                col3.AddElement(param);
                            }

                            table.AddElement(col1);
                            table.AddElement(col2);
                            table.AddElement(col3);
                            tableParam.AddElement(table);
                            page.AddElement(tableParam);
                            break;
                        case "ModbusSensorStatistics":
                            param = new SXmlElement("Parameter");
                            tableParam = param;
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", param);
                            AddAttribute("Text", mwList.Blocks[i].Label, param);

                            table = new SXmlElement("Table");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Table", table);
                            AddAttribute("Visible", true.ToString(), table);

                            col1 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col1", col1);
                            AddAttribute("Text", dictionary.Text("Dev2_sId_510"), col1);

                            col2 = new SXmlElement("Column");
                            AddAttribute("Name", mwList.Blocks[i].Name + "Col2", col2);
                            AddAttribute("Text", dictionary.Text("6451"), col2);

                            iCount = 1;
                            // A single node holds the sensor statistics, so only one row is
                            // written.
                            XmlElement node = (XmlElement)dynInfo.SelectSingleNode("SB_001/SENSOR_STATISTIK");
                            XmlNode valAttr2 = node.Attributes.GetNamedItem("valueStr");
                            if (valAttr2 != null)
                            {
                                string value = valAttr2.Value;
                                string[] arrs = value.Split(new char[1] { '/' });
                                string[] arr = new string[2] { "---", "---" };

                                // For example, "5/90/3" gives 90 and 3.
                                if (arrs.Length == 3)
                                {
                                    arr[0] = arrs[1];
                                    arr[1] = arrs[2];
                                }

                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col1Row" + iCount, param);
                                AddAttribute("Text", arr[0], param);
                                AddAttribute("Value", arr[0], param);
                                col1.AddElement(param);
                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + "Col2Row" + iCount, param);
                                AddAttribute("Text", arr[1], param);
                                AddAttribute("Value", arr[1], param);
                                col2.AddElement(param);

                                iCount++;
                            }

                            table.AddElement(col1);
                            table.AddElement(col2);
                            tableParam.AddElement(table);
                            page.AddElement(tableParam);
                            break;
                    }
                    returnVal.AddElement(page);
                }
                catch (Exception exp)
                {
                    // A failing block is traced with its label, and the next block is tried.
                    Trace.WriteLine("BuildConfigurationMet Error at Page " + mwList.Blocks[i].Label + ": " + exp.Message, "Documentation");
                }
            }
            Trace.WriteLine("- BuildDiagnosticMet", "Documentation");
            return returnVal;
        }

        /// <summary>
        /// Diagnosis for P3 devices, built from the blocks of "DiagnosisWindowList". Each block is
        /// handled in its own try so that one failure drops only that block.
        /// </summary>
        private SXmlElement BuildDiagnosticP3(XmlElement dynInfo, InstanceVariables onlineData)
        {
            Trace.WriteLine("+ BuildDiagnosticP3", "Documentation");
            SXmlElement returnVal = new SXmlElement("root");

            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 0, parList);

            DtmMethodsBase MethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            MvItemInfoList mwList = (MvItemInfoList)MethodBas.InvokeFunction("DiagnosisWindowList", arg, "");
            XmlElement val;

            // Blocks are handled by name, not by ContentType as in BuildDiagnosticMet.
            for (int i = 0; i < mwList.Blocks.Count; i++)
            {
                try
                {
                    switch (mwList.Blocks[i].Name)
                    {
                        #region SingleValue
                        case "ZalvarenState":
                            // The state block yields one parameter placed directly under root.
                            string s = "";
                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"ZalvarenState\"]");
                            XmlElement val2 = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"DetailedState\"]");
                            if (val != null)
                                if (val.GetAttribute("valueStr") != "")
                                {
                                    // The status text is looked up for the raw value. For a
                                    // non-zero value the detailed state is appended on a new line.
                                    s = MethodBas.GetStatusText(arg, val.GetAttribute("valueStr"));

                                    // The detail status is only appended when the main state is
                                    // not "0"; val2 must exist, or the block is lost.
                                    if (val2.GetAttribute("valueStr") != "" && val.GetAttribute("valueStr") != "0")//StatusQualityRaw
                                        s += "\nDetailstatus: " + val2.GetAttribute("valueStr");
                                }
                                else
                                    s = "---";
                            else
                                s = "---";

                            SXmlElement param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", mwList.Blocks[i].Name, param2);
                            AddAttribute("Text", mwList.Blocks[i].Label, param2);
                            AddAttribute("Value", s, param2);
                            returnVal.AddElement(param2);
                            break;

                        // COMMON, ERROR, WARNING, MESSAGE
                        case "MeasValues":
                        case "InterfaceMeasValues":
                        case "OutputMeasValues":
                        case "AdditionalMeasValues":

                            // All four value blocks share one layout: one row per item that has a
                            // parameter definition.
                            SXmlElement page = new SXmlElement("Page");
                            AddAttribute("Label", mwList.Blocks[i].Label, page);
                            AddAttribute("PageName", mwList.Blocks[i].Name, page);

                            MvItemInfoList mwItemList = mwList.Blocks[i];
                            for (int j = 0; j < mwItemList.Items.Count; j++)
                            {
                                Parameter par = parList.Items.GetItemByName(((MvItemInfoList)mwItemList.Items[j]).Name);
                                if (par != null)
                                {
                                    string label = ((MvItemInfoList)mwItemList.Items[j]).Label;
                                    // Starts as "---" and stays so if the lookup below throws or
                                    // the bus type has no case.
                                    s = "---";
                                    try
                                    {
                                        val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + ((MvItemInfoList)mwItemList.Items[j]).Name + "\"]");

                                        // The bus type is read from the context again for each
                                        // item.
                                        ZalvarenSubDeviceId dev = new ZalvarenSubDeviceId(context.DeviceTypeId);
                                        // Status text depends on bus type: HART and Modbus map "0"
                                        // to OK; PA and FF show the quality text.
                                        switch (dev.BusType)
                                        {
                                            case ZalvarenSubDeviceId.BusTypes.hart4L:
                                            case ZalvarenSubDeviceId.BusTypes.hart2L1:
                                            case ZalvarenSubDeviceId.BusTypes.hart2L2:
                                            case ZalvarenSubDeviceId.BusTypes.vbus:
                                                // For HART and vbus, "0" shows OK, an empty value
                                                // shows "---", and other values get the
                                                // measured-value status text.
                                                if (val.GetAttribute("valueStr") == "0")
                                                    s = "OK";
                                                else if (val.GetAttribute("valueStr") == "")
                                                    s = "---";
                                                else
                                                    s = MethodBas.GetMvalStatusText(arg, val.GetAttribute("valueStr"));
                                                break;
                                            case ZalvarenSubDeviceId.BusTypes.pb:
                                                // pb and FF both show the quality text for the raw
                                                // status.
                                                s = MethodBas.PaOutStatusQualityText(arg, val.GetAttribute("valueStr"));
                                                break;
                                            case ZalvarenSubDeviceId.BusTypes.ff:
                                                s = MethodBas.PaOutStatusQualityText(arg, val.GetAttribute("valueStr"));
                                                break;
                                        }
                                    }
                                    catch (Exception exp)
                                    {
                                        Trace.WriteLine("  BuildDiagnosticP3 " + label + " Error: " + exp.Message, "Documentation");
                                    }

                                    param2 = new SXmlElement("Parameter");
                                    AddAttribute("Name", ((MvItemInfoList)mwItemList.Items[j]).Name, param2);
                                    AddAttribute("Text", label, param2);
                                    AddAttribute("Value", s, param2);
                                    page.AddElement(param2);
                                }
                            }
                            returnVal.AddElement(page);
                            break;

                        case "PaOut1":
                        case "PaOut2":
                        case "PaOut3":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", mwList.Blocks[i].Label, page);
                            AddAttribute("PageName", mwList.Blocks[i].Name, page);

                            // The output number comes from the last character of the block name: 2
                            // or 3, otherwise 1.
                            string sX = "1";
                            // For example, PaOut3 gives sX "3" and reads PA_FB3_Out_Status, while
                            // PaOut1 keeps "1".
                            if (mwList.Blocks[i].Name.EndsWith("2"))
                                sX = "2";
                            if (mwList.Blocks[i].Name.EndsWith("3"))
                                sX = "3";
                            {
                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PA_FB{0}_Out_Status\"]", sX));
                                s = MethodBas.PaOutStatusQualityText(arg, val.GetAttribute("valueStr"));
                                param2 = new SXmlElement("Parameter");
                                // Row names come from the name attributes of the DynVal entries.
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("3854"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);

                                // The substatus row uses the same status value, with the suffix
                                // Sub added to the name.
                                s = MethodBas.PaOutStatusSubstatusText(arg, val.GetAttribute("valueStr"));
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", val.GetAttribute("name") + "Sub", param2);
                                AddAttribute("Text", dictionary.Text("1292"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);

                                // Alarm states are shown raw.
                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PA_FB{0}_HiHiAlm_AlarmState\"]", sX));
                                s = val.GetAttribute("valueStr");
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("3509"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);

                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PA_FB{0}_HiAlm_AlarmState\"]", sX));
                                s = val.GetAttribute("valueStr");
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("3510"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);

                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PA_FB{0}_LoAlm_AlarmState\"]", sX));
                                s = val.GetAttribute("valueStr");
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("3511"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);

                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PA_FB{0}_LoLoAlm_AlarmState\"]", sX));
                                s = val.GetAttribute("valueStr");
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("3512"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);
                            }
                            returnVal.AddElement(page);
                            break;

                        // DeviceInfo
                        case "DeviceInfo":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", mwList.Blocks[i].Label, page);
                            AddAttribute("PageName", mwList.Blocks[i].Name, page);
                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", VariablesAccess.GetName("DeviceName"), param2);
                            AddAttribute("Text", dictionary.Text("31360"), param2);
                            AddAttribute("Value", VariablesAccess.GetValue("DeviceName"), param2);
                            page.AddElement(param2);
                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", VariablesAccess.GetName("Serialnumber"), param2);
                            AddAttribute("Text", dictionary.Text("1099"), param2);
                            AddAttribute("Value", VariablesAccess.GetValue("Serialnumber"), param2);
                            page.AddElement(param2);

                            // The software and hardware versions are formatted through
                            // DeviceVersionInfo from the raw variable values.
                            DeviceVersionInfo dvi2 = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr, true);
                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "Softwareversion", param2);
                            AddAttribute("Text", dictionary.Text("2223"), param2);
                            AddAttribute("Value", dvi2.ToString(), param2);
                            page.AddElement(param2);

                            dvi2 = new DeviceVersionInfo(arg.Variables.GetVariable("HW_Version").ValueStr, true);
                            param2 = new SXmlElement("Parameter");
                            AddAttribute("Name", "Hardwareversion", param2);
                            AddAttribute("Text", dictionary.Text("sId_16"), param2);
                            AddAttribute("Value", dvi2.ToString(), param2);
                            page.AddElement(param2);
                            returnVal.AddElement(page);
                            break;
                        #endregion SingleValue

                        #region INFO
                        // HART-Status, nur bei HART-Kommunikation 
                        case "HartDeviceState":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", mwList.Blocks[i].Label, page);
                            AddAttribute("PageName", mwList.Blocks[i].Name, page);

                            s = "---";
                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"HartDeviceState\"]");
                            if (val != null)
                            {
                                if (val.GetAttribute("valueStr") != "")
                                    s = val.GetAttribute("valueStrFm");
                                else
                                    s = "---";
                            }
                            else
                                s = "---";

                            string[] arr = new string[8];
                            string[] arrS = new string[8]{  dictionary.Text("3625"),
                                                            dictionary.Text("3626"),
                                                            dictionary.Text("3627"),
                                                            dictionary.Text("3628"),
                                                            dictionary.Text("3629"),
                                                            dictionary.Text("3630"),
                                                            dictionary.Text("3631"),
                                                            dictionary.Text("3632")};

                            if (s != "---")
                            {
                                byte b = byte.Parse(s);

                                for (int j = 0; j < 8; j++)
                                {
                                    if ((b & (1 << j)) != 0)
                                        arr[7 - j] = "1"; else arr[7 - j] = "0";
                                }
                            }
                            else
                            {
                                for (int j = 0; j < 8; j++)
                                    arr[7 - j] = "---";
                            }

                            // Same eight rows as in the generic HART state, but named after the
                            // block.
                            for (int j = 0; j < 8; j++)
                            {
                                SXmlElement param = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name + j.ToString("00"), param);
                                AddAttribute("Text", arrS[j], param);
                                AddAttribute("Value", arr[j], param);
                                page.AddElement(param);
                            }
                            returnVal.AddElement(page);
                            break;

                        // Maximum Values
                        case "MeasurementSafety":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", mwList.Blocks[i].Label, page);
                            AddAttribute("PageName", mwList.Blocks[i].Name, page);
                            if (mwList.Blocks[i].Items.Count > 0)
                            {
                                for (int j = 0; j < mwList.Blocks[i].Items.Count; j++)
                                {
                                    // sLabel holds the value written below, and sLabel2 holds the
                                    // item label.
                                    string sLabel = "";
                                    string sLabel2 = ((MvItemInfoList)mwList.Blocks[i].Items[j]).Label;
                                    if (((MvItemInfoList)mwList.Blocks[i].Items[j]).Name == "NoiseDetectionInfo")
                                    {
                                        // Noise detection shows the level difference when active,
                                        // adds an invalid marker when not valid, and shows a "not
                                        // active" text otherwise.
                                        if (arg.Variables.GetVariable("NoiseDetectionInfo_Active").ValueInt == 1)//Noise Detection aktiv?
                                        {
                                            val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"NoiseDetectionInfo_NoiseLevelDiff\"]");
                                            // When the result is not valid, a dictionary text is
                                            // appended to the level difference.
                                            if (arg.Variables.GetVariable("NoiseDetectionInfo_Valid").ValueInt == 1)//ist gültig
                                                sLabel = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                            else//nicht gültig
                                                sLabel = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr") + " " + dictionary.Text("1271");
                                        }
                                        else//Noise Detection nicht aktiv
                                            sLabel = dictionary.Text("4709");
                                    }
                                    else
                                    {
                                        // Other items show the formatted value and unit of the
                                        // DynVal entry with their name.
                                        val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" +
                                                                                   ((MvItemInfoList)mwList.Blocks[i].Items[j]).Name + "\"]");

                                        sLabel = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                    }

                                    param2 = new SXmlElement("Parameter");
                                    // Rows are named after the block plus a two-digit index.
                                    AddAttribute("Name", mwList.Blocks[i].Name + j.ToString("00"), param2);
                                    AddAttribute("Text", sLabel2, param2);
                                    AddAttribute("Value", sLabel, param2);
                                    page.AddElement(param2);
                                }
                            }
                            returnVal.AddElement(page);
                            break;

                        // FF-Ausgang 1, 2 oder 3
                        case "FfOut1":
                        case "FfOut2":
                        case "FfOut3":
                            page = new SXmlElement("Page");
                            AddAttribute("Label", mwList.Blocks[i].Label, page);
                            AddAttribute("PageName", mwList.Blocks[i].Name, page);

                            // As for PaOut, the last digit of the block name picks output 1, 2 or
                            // 3.
                            string sNo2 = "1";
                            if (mwList.Blocks[i].Name.EndsWith("2")) //dann war es der Ausgang 2
                                sNo2 = "2";
                            if (mwList.Blocks[i].Name.EndsWith("3")) //dann war es der Ausgang 3
                                sNo2 = "3";
                            {
                                // FF outputs read the same PA_FB status names as the PA outputs
                                // and show only status and substatus.
                                val = (XmlElement)dynInfo.SelectSingleNode(string.Format("DynVal[@name=\"PA_FB{0}_Out_Status\"]", sNo2));
                                s = MethodBas.PaOutStatusQualityText(arg, val.GetAttribute("valueStr"));
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", val.GetAttribute("name"), param2);
                                AddAttribute("Text", dictionary.Text("3854"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);

                                s = MethodBas.PaOutStatusSubstatusText(arg, val.GetAttribute("valueStr"));
                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", val.GetAttribute("name") + "Sub", param2);
                                AddAttribute("Text", dictionary.Text("1292"), param2);
                                AddAttribute("Value", s, param2);
                                page.AddElement(param2);
                            }
                            returnVal.AddElement(page);
                            break;

                        default:
                            // Blocks with items become pages, and blocks without items become a
                            // single parameter under root.
                            if (mwList.Blocks[i].Items.Count > 0)
                            {
                                page = new SXmlElement("Page");
                                AddAttribute("Label", mwList.Blocks[i].Label, page);
                                AddAttribute("PageName", mwList.Blocks[i].Name, page);
                                for (int j = 0; j < mwList.Blocks[i].Items.Count; j++)
                                {
                                    // In the default case only Int32 items show a value; Adaption
                                    // items get a single space as a placeholder; other control
                                    // types are skipped.
                                    if (mwList.Blocks[i].Items[j].ControlType == MvItemInfo.ContolTypeSelection.Int32)
                                    {
                                        string sItem = ((MvItemInfoList)mwList.Blocks[i].Items[j]).Name;
                                        val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + sItem + "\"]");
                                        if (val != null)
                                            if (val.GetAttribute("valueStr") != "")
                                                s = val.GetAttribute("valueStrFm") + " " + val.GetAttribute("unitStr");
                                            else
                                                s = "---";
                                        else
                                            s = "---";

                                        param2 = new SXmlElement("Parameter");
                                        AddAttribute("Name", sItem, param2);
                                        AddAttribute("Text", ((MvItemInfoList)mwList.Blocks[i].Items[j]).Label, param2);
                                        AddAttribute("Value", s, param2);
                                        page.AddElement(param2);
                                    }

                                    if (mwList.Blocks[i].Items[j].ControlType == MvItemInfo.ContolTypeSelection.Adaption)
                                    {
                                        string sItem = ((MvItemInfoList)mwList.Blocks[i].Items[j]).Name;
                                        param2 = new SXmlElement("Parameter");
                                        AddAttribute("Name", sItem, param2);
                                        AddAttribute("Text", ((MvItemInfoList)mwList.Blocks[i].Items[j]).Label, param2);
                                        AddAttribute("Value", " ", param2);
                                        page.AddElement(param2);
                                    }
                                }
                                returnVal.AddElement(page);
                            }
                            else
                            {
                                // The block name is used as the DynVal name of the single value.
                                val = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + mwList.Blocks[i].Name + "\"]");
                                s = "";
                                if (val != null)
                                {
                                    // Content types other than Status, Value and Variable leave
                                    // the value empty.
                                    switch (mwList.Blocks[i].ContentType)
                                    {
                                        case "Status":
                                            if (val.GetAttribute("valueStr") == "0")
                                                s = "OK";
                                            else if (val.GetAttribute("valueStr") == "")
                                                s = "---";
                                            else
                                                s = MethodBas.GetMvalStatusText(arg, val.GetAttribute("valueStr"));
                                            break;
                                        // A value is followed directly by its unit. An empty raw
                                        // value shows the parameter status text instead.
                                        case "Value":
                                            // The unit is appended without a space here.
                                            if (val.GetAttribute("valueStr") != "")
                                                s = val.GetAttribute("valueStrFm") + val.GetAttribute("unitStr");
                                            else
                                                s = MethodBas.GetStatusText(arg, val.GetAttribute("parameterStatus"));
                                            break;
                                        case "Variable":
                                            s = "";
                                            break;
                                    }
                                }
                                else
                                    s = "---";

                                param2 = new SXmlElement("Parameter");
                                AddAttribute("Name", mwList.Blocks[i].Name, param2);
                                AddAttribute("Text", mwList.Blocks[i].Label, param2);
                                AddAttribute("Value", s, param2);
                                returnVal.AddElement(param2);
                            }
                            break;
                        #endregion INFO
                    }
                }
                catch (Exception exp)
                {
                    Trace.WriteLine("  BuildDiagnosticP3 " + mwList.Blocks[i].Name + " Error: mwList.Blocks[i].Name" + exp.Message, "Documentation");
                }
            }
            Trace.WriteLine("- BuildDiagnosticP3", "Documentation");
            return returnVal;
        }

        /// <summary>
        /// Diagnosis for the DISG1 family: each block's data function gives the value, grouped by
        /// view type as a string, a group or a table.
        /// </summary>
        private SXmlElement BuildDiagnosticDis(XmlElement dynInfo, InstanceVariables onlineData)
        {
            Trace.WriteLine("+ BuildDiagnosticDis", "Documentation");
            SXmlElement returnVal = new SXmlElement("root");

            // The argument has no parameter list and is built from the online data.
            DtmMethodArgument arg = new DtmMethodArgument(onlineData, context, dictionary, 0);

            DisFunctions disMethodBas = (DisFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            // The page list is taken directly from the DISG1 method set, not through
            // InvokeFunction.
            MvItemInfoList mwList = disMethodBas.DiagValuePageList(arg);
            // The same list is fetched a second time only to name the block in the error trace.
            MvItemInfoList mwPages = disMethodBas.DiagValuePageList(arg);
            SXmlElement page, param;

            for (int i = 0; i < mwList.Blocks.Count; i++)
            {
                try
                {
                    MvItemInfoList block = mwList.Blocks[i];

                    // View types without a case produce nothing.
                    switch (block.ViewType)
                    {
                        case MvItemInfoList.ViewTypeSelection.diagPage:
                            {
                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", block.Name, param);
                                AddAttribute("Text", block.Label, param);
                                // Each block supplies its own data function. Its result is cast
                                // with as, so a result of another type becomes null.
                                DiagnosisItemDataDiagPage val3 =
                                    block.DataFunction(dynInfo, block.Name, arg) as DiagnosisItemDataDiagPage;
                                AddAttribute("Value", val3.ErrorText, param);
                                returnVal.AddElement(param);
                                break;
                            }
                        case MvItemInfoList.ViewTypeSelection.parammeterList:
                            {
                                page = new SXmlElement("Page");
                                AddAttribute("Label", block.Label, page);
                                AddAttribute("PageName", block.Name, page);

                                for (int mi = 0; mi < block.Items.Count; mi++)
                                {
                                    param = new SXmlElement("Parameter");
                                    AddAttribute("Name", ((MvItemInfoList)block.Items[mi]).Name, param);
                                    AddAttribute("Text", ((MvItemInfoList)block.Items[mi]).Label, param);
                                    // Items without a data function show a single space.
                                    if (((MvItemInfoList)block.Items[mi]).DataFunction != null)
                                    {
                                        DiagnosisItemDataDiagParameter vDuo =
                                            ((MvItemInfoList)block.Items[mi]).DataFunction(dynInfo, ((MvItemInfoList)block.Items[mi]).Name, arg) as DiagnosisItemDataDiagParameter;
                                        AddAttribute("Value", vDuo.Text, param);
                                    }
                                    else
                                        AddAttribute("Value", " ", param);
                                    page.AddElement(param);
                                }
                                returnVal.AddElement(page);
                                break;
                            }
                        case MvItemInfoList.ViewTypeSelection.diagTable:
                            {
                                page = new SXmlElement("Page");
                                AddAttribute("Label", block.Label, page);
                                AddAttribute("PageName", block.Name, page);

                                // Table blocks carry their own column captions.
                                MvTableItemInfo tBlock = block as MvTableItemInfo;

                                param = new SXmlElement("Parameter");
                                AddAttribute("Name", block.Name + "Table", param);
                                AddAttribute("Text", "", param);

                                SXmlElement table = new SXmlElement("Table");
                                AddAttribute("Name", block.Name + "Table", table);
                                AddAttribute("Visible", true.ToString(), table);

                                // The column count comes from the captions, and every row must
                                // have at least that many cells.
                                int iColCount = tBlock.Caption.Length;
                                SXmlElement[] cols = new SXmlElement[iColCount];
                                int ji;
                                for (ji = 0; ji < iColCount; ji++)
                                {
                                    cols[ji] = new SXmlElement("Column");
                                    // Columns are named after the block plus a running number that
                                    // starts at 0.
                                    AddAttribute("Name", block.Name + "Col" + ji, cols[ji]);
                                    AddAttribute("Text", tBlock.Caption[ji], cols[ji]);
                                }

                                DiagnosisItemDataDiagTable duRes =
                                    block.DataFunction(dynInfo, block.Name, arg) as DiagnosisItemDataDiagTable;
                                for (ji = 0; ji < duRes.RowCount; ji++)
                                {
                                    string[] sArr = duRes.GetRow(ji);
                                    // Cells beyond the caption count are ignored.
                                    for (int k = 0; k < iColCount; k++)
                                    {
                                        param = new SXmlElement("Parameter");
                                        // For example, block Ev, column 1, row 2 gives the name
                                        // EvCol1Row2.
                                        AddAttribute("Name", block.Name + "Col" + k + "Row" + ji, param);
                                        AddAttribute("Value", sArr[k], param);
                                        cols[k].AddElement(param);
                                    }
                                }

                                for (int k = 0; k < iColCount; k++)
                                    table.AddElement(cols[k]);

                                // the table parameter is the one created before the rows
                                SXmlElement tableParam = new SXmlElement("Parameter");
                                AddAttribute("Name", block.Name + "Table", tableParam);
                                AddAttribute("Text", "", tableParam);
                                tableParam.AddElement(table);
                                page.AddElement(tableParam);
                                returnVal.AddElement(page);
                                break;
                            }
                    }
                }
                catch (Exception exp)
                {
                    Trace.WriteLine("  BuildDiagnosticDis " + mwPages.Blocks[i].Name + " Error: mwList.Blocks[i].Name" + exp.Message, "Documentation");
                }
            }
            Trace.WriteLine("- BuildDiagnosticDis", "Documentation");
            return returnVal;
        }

        /// <summary>
        /// Configuration page: TOF devices go to BuildConfigurationMet. Other devices with platform
        /// switch support and radar type get a device version row, plus a WHG row when approved.
        /// </summary>
        private SXmlElement BuildConfiguration(XmlElement dynInfo)
        {
            string s = "";
            SXmlElement param;
            SXmlElement returnVal = new SXmlElement("root");

            ZalvarenSubDeviceId c = new ZalvarenSubDeviceId(context.DeviceTypeId);

            // Met6xx devices use their own configuration builder.
            if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
                return BuildConfigurationMet(dynInfo);
            else
            {

                DtmMethodsBase MethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                // The device version row needs platform switch support and the measuring type
                // puls.
                if (MethodBas.PlattformSwitchSupport(context))
                    if (c.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                    {
                        // FirmwareVersionConfig P3 or P2 selects the dictionary text. Any other
                        // value leaves the row empty.
                        if (VariablesAccess.GetValue("FirmwareVersionConfig") == "P3")
                        {
                            // The vendor-specific prefix is only added for this vendor short name.
                            if (context.DtmVendor.ShortName.ToString() == "ZALVAREN")
                                s = "plics plus ";
                            // The dictionary text is appended to the optional vendor prefix.
                            s += dictionary.Text("dev2_sId_19");
                        }
                        else if (VariablesAccess.GetValue("FirmwareVersionConfig") == "P2")
                        {
                            if (context.DtmVendor.ShortName.ToString() == "ZALVAREN")
                                s = "plics ";
                            s += dictionary.Text("dev2_sId_18");
                        }

                        param = new SXmlElement("Parameter");
                        AddAttribute("Name", "DeviceVersion", param);
                        AddAttribute("Text", dictionary.Text("31257"), param);
                        AddAttribute("Value", s, param);
                        returnVal.AddElement(param);
                    }

                // The method set is fetched again for the WHG part.
                MethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary, 0, parList);

                // The WHG row shows the label of the list entry whose number equals the value, or
                // empty if none matches.
                if (MethodBas.CheckWhg(context, devData.GetVariable("FirmwareVersion").ValueInt))
                {
                    InstanceVariable iv = devData.GetVariable("ApprovalWhg");
                    if (iv.ValueStr != null)
                    {

                        Parameter p = parList.Items.GetItemByName("ApprovalWhg");

                        // The parameter's ListFunction property names the function that returns
                        // its selection list, with "" as the default.
                        SelectionList sel = (SelectionList)MethodBas.InvokeFunction((string)p.GetPropertyValue("ListFunction", ""), args, null);

                        if (sel != null)
                        {
                            s = "";
                            // For example, a value of 2 shows the label of the first list entry
                            // whose NumValue is 2.
                            int i = VariablesAccess.GetIntValue("ApprovalWhg");
                            foreach (SelctionListItem sli in sel.Items)
                                if (sli.NumValue == i)
                                {
                                    s = sli.Label;
                                    break;
                                }

                            param = new SXmlElement("Parameter");
                            AddAttribute("Name", "ApprovalWhg", param);
                            // The row text comes from VariablesAccess.GetText.
                            AddAttribute("Text", VariablesAccess.GetText("ApprovalWhg"), param);
                            AddAttribute("Value", s, param);
                            returnVal.AddElement(param);
                        }
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// DISG1 devices are sent on from here because they are also TOF. The method assumes
        /// MetScanPr functions; for others the cast gives null and the calls throw.
        /// </summary>
        private SXmlElement BuildConfigurationMet(XmlElement dynInfo)
        {
            ZalvarenSubDeviceId c = new ZalvarenSubDeviceId(context.DeviceTypeId);
            // DISG1 devices are sent on to their own builder before any MetScanPr call is made.
            if (c.FamilyName == "DISG1")
                return BuildConfigurationDis(dynInfo);

            string s = "";

            SXmlElement param;
            SXmlElement returnVal = new SXmlElement("root");

            Parameter p = parList.Items.GetItemByName("CommunicationHardwareSel");

            MetScanPrMethods tmpMethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
            DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary, 0, parList);

            SelectionList sel = (SelectionList)tmpMethodBas.InvokeFunction((string)p.GetPropertyValue("ListFunction", ""), args, null);

            if (sel != null)
            {
                s = "";
                int i = VariablesAccess.GetIntValue("CommunicationHardwareSel");
                foreach (SelctionListItem sli in sel.Items)
                    if (sli.NumValue == i)
                    {
                        s = sli.Label;
                        break;
                    }

                param = new SXmlElement("Parameter");
                AddAttribute("Name", "CommunicationHardware", param);
                AddAttribute("Text", VariablesAccess.GetText("CommunicationHardwareSel"), param);
                AddAttribute("Value", s, param);
                returnVal.AddElement(param);
            }

            // The SIL row uses the same lookup as the communication hardware row.
            if (tmpMethodBas.CheckSil(args))
            {
                p = parList.Items.GetItemByName("ApprovalSil");

                sel = (SelectionList)tmpMethodBas.InvokeFunction((string)p.GetPropertyValue("ListFunction", ""), args, null);

                if (sel != null)
                {
                    s = "";
                    int i = VariablesAccess.GetIntValue("ApprovalSil");
                    foreach (SelctionListItem sli in sel.Items)
                        if (sli.NumValue == i)
                        {
                            s = sli.Label;
                            break;
                        }

                    param = new SXmlElement("Parameter");
                    AddAttribute("Name", "ApprovalSil", param);
                    AddAttribute("Text", VariablesAccess.GetText("ApprovalSil"), param);
                    AddAttribute("Value", s, param);
                    returnVal.AddElement(param);
                }
            }

            return returnVal;
        }

        private SXmlElement BuildConfigurationDis(XmlElement dynInfo)
        {
            string s = "";

            SXmlElement param;
            SXmlElement returnVal = new SXmlElement("root");

            DisFunctions disMethodBas = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as DisFunctions;
            DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary, 0, parList);

            // The yes and no labels come from the DISG1 method set.
            SelectionList sel1 = disMethodBas.YesNoList(args);

            // HART communication counts as yes only for the value 820; any other value shows no.
            bool bValue = (devData.GetVariable("HartCommunication").ValueInt == 820);

            // For example, HartCommunication 820 gives id 1, and any other value gives id 0.
            s = sel1.GetLabelById(bValue == true ? 1 : 0, dictionary);

            param = new SXmlElement("Parameter");
            AddAttribute("Name", "HartCommunication", param);
            AddAttribute("Text", dictionary.Text("Dev2_sId_130925_144311"), param);
            AddAttribute("Value", s, param);
            returnVal.AddElement(param);

            return returnVal;
        }

        /// <summary>
        /// erzeugt das Device-Data Tree für P3-Geräte
        /// </summary>
        protected void GenerateP3DeviceDataPage()
        {
            ElementResult er;
            NavPage npDefSt = new NavPage();
            npDefSt.Name = "DeviceData";
            npDefSt.Text = dictionary.Text("3354");
            // The page is added to nav when this method is called, so it comes before any page
            // added later.
            nav.Items.Add(npDefSt);

            // Dev_Tag
            er = new ElementResult("DeviceTag", VariablesAccess.GetName("DeviceTag"),
                                    VariablesAccess.GetValue("DeviceTag"));
            er.Synchronized = VariablesAccess.IsSyncronized("DeviceTag");
            npDefSt.Items.Add(er);

            // Serienummer
            er = new ElementResult("Serialnumber", VariablesAccess.GetName("Serialnumber"),
                                    VariablesAccess.GetValue("Serialnumber"));
            if (er.Value == "0")//evtl. ist noch keine Verbindung aufgebaut worden
                er.Value = "---";
            er.Synchronized = VariablesAccess.IsSyncronized("Serialnumber");
            npDefSt.Items.Add(er);

            // Gerätebeschreibung
            er = new ElementResult("DeviceName", VariablesAccess.GetName("DeviceName"),
                                    VariablesAccess.GetValue("DeviceName"));
            er.Synchronized = VariablesAccess.IsSyncronized("DeviceName");
            npDefSt.Items.Add(er);

            //evtl. Visible Felder
            P3Functions tmpMethodBas = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary, 0, parList);

            #region WHG
            // WHG and SIL use the same checks and the same status rule as on the cover.
            bool bEnable = tmpMethodBas.CheckWhg(context, devData.GetVariable("FirmwareVersion").ValueInt);
            if (bEnable && VariablesAccess.GetValue("ApprovalWhg") != "")
            {
                er = new ElementResult("ApprovalWhg",
                                       VariablesAccess.GetName("ApprovalWhg"),
                                       VariablesAccess.GetValue("ApprovalWhg"));
                InstanceVariable iv = VariablesAccess.GetInstanceVariable("ApprovalWhg", -1);
                er.Synchronized = (iv.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
                                   iv.Status == InstanceVariables.InstanceDataStatusTypes.validModified);
                npDefSt.Items.Add(er);
            }
            #endregion WHG

            #region SIL
            if (tmpMethodBas.CheckSil(args) && VariablesAccess.GetValue("ApprovalSil") != "")
            {
                er = new ElementResult("ApprovalSil",
                                       VariablesAccess.GetName("ApprovalSil"),
                                       VariablesAccess.GetValue("ApprovalSil"));
                InstanceVariable iv = VariablesAccess.GetInstanceVariable("ApprovalSil", -1);
                er.Synchronized = (iv.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
                                   iv.Status == InstanceVariables.InstanceDataStatusTypes.validModified);
                npDefSt.Items.Add(er);
            }
            #endregion SIL
            // Erstellt am
            er = new ElementResult("DtmVersionCreation", VariablesAccess.GetName("DtmVersionCreation"),
                                    VariablesAccess.GetValue("DtmVersionCreation"));
            er.Synchronized = true;
            npDefSt.Items.Add(er);

            //DTM zuletzt gespeichert
            er = new ElementResult("DTMVersionLastSave", VariablesAccess.GetName("DTMVersionLastSave"),
                                    VariablesAccess.GetValue("DTMVersionLastSave"));
            er.Synchronized = true;
            npDefSt.Items.Add(er);

            // PIN nur bei bestimmten Gerätefamilien
            ZalvarenSubDeviceId sdId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            // The PIN is shown only for these families and, unlike the cover, is not masked when
            // the device is locked.
            if (sdId.FamilyName == "BarG3" ||
                sdId.FamilyName == "Fmcw" ||
                sdId.FamilyName == "FlexG3" ||
                sdId.FamilyName == "DISG1")
            {
                // The PIN is shown as stored.
                er = new ElementResult("PIN", VariablesAccess.GetName("Pin"),
                                        VariablesAccess.GetValue("Pin"));
                er.Synchronized = true;
                npDefSt.Items.Add(er);
            }

            // Sensorelektronik
            NavPage np51100 = new NavPage();
            // The sensor electronics page is a child page of the device data page.
            np51100.Name = "Sensorelectronics";
            np51100.Text = dictionary.Text("dev1_sId_342");
            npDefSt.ChildNavPages.Add(np51100);

            //evtl. Wert für deaktiviertes Element ("0","","---")
            if (devData.GetVariable("MainElectronics_ElectronicsVariant") != null)
            {
                er = new ElementResult("ElectronicsVariant", VariablesAccess.GetName("MainElectronics_ElectronicsVariant"),
                                        VariablesAccess.GetValue("MainElectronics_ElectronicsVariant"));
                er.Synchronized = VariablesAccess.IsSyncronized("MainElectronics_ElectronicsVariant");
                // "0", empty, or values not synchronized are shown as "---".
                if (er.Value == "0" || er.Value == "" || !er.Synchronized)
                    er.Value = "---";
                np51100.Items.Add(er);
            }

            // The firmware variable name comes from the P3 method set.
            string s = tmpMethodBas.GetParNameFirmwareVersionAscii();
            er = new ElementResult("FirmwareVersionAscii", VariablesAccess.GetName(s),
                                    VariablesAccess.GetValue(s));
            er.Synchronized = VariablesAccess.IsSyncronized(s);
            // A firmware version that is not synchronized shows "---".
            if (!er.Synchronized)
                er.Value = "---";
            np51100.Items.Add(er);

            s = tmpMethodBas.GetParNameHwVersionAscii();
            er = new ElementResult("HardwareVersion", VariablesAccess.GetName(s),
                                   VariablesAccess.GetValue(s));
            er.Synchronized = VariablesAccess.IsSyncronized(s);
            if (er.Value == "0" || er.Value == "" || !er.Synchronized)
                er.Value = "---";
            np51100.Items.Add(er);

            #region Zusatzelektronik

            // The additional electronics page is added only when the method set reports it as
            // visible.
            if (tmpMethodBas.AddElectronicsVisible(new DtmMethodArgument(devData, context, dictionary, 0, parList)))
            {
                NavPage np51101 = new NavPage();
                np51101.Name = "AddElectronics";
                np51101.Text = dictionary.Text("dev1_sId_343");
                npDefSt.ChildNavPages.Add(np51101);

                er = new ElementResult("AddElectronicsElectronicsVariant",
                                       VariablesAccess.GetName(tmpMethodBas.GetParNameAddElectronicsVariant()),
                                       VariablesAccess.GetValue(tmpMethodBas.GetParNameAddElectronicsVariant()));
                er.Synchronized = VariablesAccess.IsSyncronized(tmpMethodBas.GetParNameAddElectronicsVariant());
                // Values that are not synchronized are not replaced here, unlike the sensor
                // electronics rows.
                if (er.Value == "0" || er.Value == "")
                    er.Value = "---";
                np51101.Items.Add(er);

                er = new ElementResult("AddElectronicsSoftwareVersion",
                                       VariablesAccess.GetName("AddElectronicsSoftwareVersion"),
                                       VariablesAccess.GetValue("AddElectronicsSoftwareVersion"));
                er.Synchronized = VariablesAccess.IsSyncronized("AddElectronicsSoftwareVersion");
                if (er.Value == "0" || er.Value == "")
                    er.Value = "---";
                np51101.Items.Add(er);

                er = new ElementResult("AddElectronicsHardwareVersion",
                                       VariablesAccess.GetName("AddElectronicsHardwareVersion"),
                                       VariablesAccess.GetValue("AddElectronicsHardwareVersion"));
                er.Synchronized = VariablesAccess.IsSyncronized("AddElectronicsHardwareVersion");
                if (er.Value == "0" || er.Value == "")
                    er.Value = "---";
                np51101.Items.Add(er);
            }
            #endregion Zusatzelektronik
        }

        #region FunctionID
        /// <summary>
        /// The values start at 1 and must match the numbering of the functionId received in the
        /// function call; inserting or reordering entries shifts every title mapping.
        /// </summary>
        private enum FunctionID
        {
            fdtOfflineParameterize = 1,
            fdtAdjustSetValue,
            fdtAssetManagement,
            fdtAuditTrail,
            fdtConfiguration,
            fdtDiagnosis,
            fdtForce,
            fdtManagement,
            fdtObserve,
            fdtOfflineCompare,
            fdtOnlineCompare,
            fdtOnlineParameterize,
            fdtIdentify,
            fdtCalibration,
            fdtMainOperation,
            fdtNetworkManagement,
            /// <summary>
            /// The values after fdtNetworkManagement continue the numbering, and GetDocumentation
            /// gives them no title text.
            /// </summary>
            zalvarenDeviceUpdate,
            zalvarenVvoPassword,
            zalvarenAbout,
            zalvarenServiceLogin,
            zalvarenChildAddress,
            zalvarenChangeSlaveAddress,
            zalvarenHwExchange,
            zalvarenComtest,
            zalvarenParameterDump,
            zalvarenScanAndAdd,
            vetaTestFunc,
            zalvarenChangeDeviceAddress,
            zalvarenCommissioningAssistant,
            none,
        }
        #endregion FunctionID
    }
}
