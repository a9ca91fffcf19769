/*
 * Supplies the Modbus variant of the device functions on top of MetScanPrMethods: page layouts for
 * the diagnosis and measured-value pages, selection lists for register range, serial settings,
 * float byte order and value count, reset prompt texts, a formatted firmware version, and offline
 * import handling. Page layouts are MvItemInfoList trees whose blocks and items carry a lookup
 * name, a localized label and a ContentType string. Import runs through CheckImportData, which
 * builds comparison rows and may default CommunicationHardwareSel in both the current and the
 * imported variable sets, and ImportData, which copies the imported values that pass a chain of
 * skip rules into the current variables.
 */
using System;
using System.Xml;
using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class ModbusFunctions : MetScanPrMethods
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public ModbusFunctions()
        {
        }

        /// <summary>
        /// The context is ignored; the configuration page is reported hidden for every device
        /// handled here.
        /// </summary>
        public override bool ConfigPageVisible(DtmContext context)
        {
            return false;
        }

        /// <summary>
        /// Liste der Change-Counter die im Offlineplausibilisierung-Bericht akzeptiert werden
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public override string GetChangeCounterList(DtmMethodArgument arg)
        {
            // Plain comma-separated names with no spaces; only these two counters are accepted in
            // the report.
            return "ChangeCounterEb,ChangeCounterSb";
        }


        /// <summary>
        /// Liste der Diagnosewerte die auf der Diagnode-Page angezeigt werden (momentan nur für MET gültig!)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Liste der Diagnosewerte die auf der Diagnode-Page angezeigt werden (momentan nur für MET gültig!)")]
        [UsedVariables("")]
        public override MvItemInfoList DiagValuePageList(DtmMethodArgument arg)
        {
            MetScanPrMethods fPeriPr = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;
            MvItemInfoList list = new MvItemInfoList();
            // Each block's Name is the lookup path of its value, Label is the localized heading
            // and ContentType is a kind string that tells the page what sort of block it is.
            list.Blocks = new MvItemInfoListCollection();
            // Diagnosis log files are switched off for this list.
            list.DiagLogFiles = false;

            MvItemInfoList block = new MvItemInfoList();
            block = new MvItemInfoList();
            block.Name = "DynVal[@name=\"DeviceState\"]";
            block.Label = arg.Dictionary.Text("3606"); /*Device-Status*/
            block.ContentType = "DeviceStatus";
            list.Blocks.Add(block);
            // The device-status block repeats its own path and label as its first item, tagged
            // "Status", followed by serial number and firmware version tagged as plain variables.
            MvItemInfo item = new MvItemInfo("DynVal[@name=\"DeviceState\"]", arg.Dictionary.Text("3606")); /*Device-Status*/
            item.ContentType = "Status";
            block.Items.Add(item);
            item = new MvItemInfo("Serialnumber", arg.Dictionary.Text("1099"));/*Seriennr.*/
            item.ContentType = "Variable";
            block.Items.Add(item);
            item = new MvItemInfo("FirmwareVersion", arg.Dictionary.Text("2223")); /*Firmware-Version*/
            item.ContentType = "Variable";
            block.Items.Add(item);

            // The two statistics blocks get no items here; only Name, Label and ContentType are
            // set on them.
            MvItemInfoList blockModbus = new MvItemInfoList();
            blockModbus.Name = "ModbusStatistics";
            blockModbus.Label = arg.Dictionary.Text("dev1_sId_904"); /*Modbus statistics*/
            blockModbus.ContentType = "ModbusStatistics";
            list.Blocks.Add(blockModbus);

            MvItemInfoList blockModbusSensors = new MvItemInfoList();
            blockModbusSensors.Name = "ModbusSensorStatistics";
            blockModbusSensors.Label = arg.Dictionary.Text("dev2_sId_4x"); /*Sensor statistics*/
            blockModbusSensors.ContentType = "ModbusSensorStatistics";
            list.Blocks.Add(blockModbusSensors);

            return list;
        }       

        /// <summary>
        /// The second header column of this page gets an empty text.
        /// </summary>
        public override string SgHeaderTextCol2(DtmMethodArgument arg)
        {          
            return "";
        }

        /// <summary>
        /// Liste der Messwerte die auf der Messwert-Page angezeigt werden
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Liste der Messwerte die auf der Messwert-Page angezeigt werden")]
        [UsedVariables("")]
        public override MvItemInfoList MeasValuePageList(DtmMethodArgument arg)
        {
            MetScanPrMethods fPeriPr = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;

            MvItemInfoList list = new MvItemInfoList();
            list.Blocks = new MvItemInfoListCollection();
            MvItemInfoList block = new MvItemInfoList();

            // Four blocks PV, SV, TV and QV follow, all with ContentType "Modbus" and untranslated
            // labels; block is reassigned to a new instance before each Add, so every Add receives
            // its own object.
            block.Name = "DynVal[@name=\"PV\"]";
            block.Label = "PV";
            block.ContentType = "Modbus";
            list.Blocks.Add(block);

            block = new MvItemInfoList();
            block.Name = "DynVal[@name=\"SV\"]";
            block.Label = "SV";
            block.ContentType = "Modbus";
            list.Blocks.Add(block);

            block = new MvItemInfoList();
            block.Name = "DynVal[@name=\"TV\"]";
            block.Label = "TV";
            block.ContentType = "Modbus";
            list.Blocks.Add(block);

            block = new MvItemInfoList();
            block.Name = "DynVal[@name=\"QV\"]";
            block.Label = "QV";
            block.ContentType = "Modbus";
            list.Blocks.Add(block);
            return list;
        }

        /// <summary>
        /// Liste der Messwerte die im DTM angezeigt werden
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("Liste der Messwerte die im DTM angezeigt werden")]
        public MvItemInfoList MeasValueWindowList(DtmMethodArgument arg)
        {
            // Unlike the page lists, this one fills Items directly and sets no Blocks; each item's
            // name and label are the same string.
            MvItemInfoList list = new MvItemInfoList();
            MvItemInfo item = new MvItemInfo("PV", "PV");
            list.Items.Add(item);
            item = new MvItemInfo("SV", "SV");
            list.Items.Add(item);
            item = new MvItemInfo("TV", "TV");
            list.Items.Add(item);
            item = new MvItemInfo("QV", "QV");
            list.Items.Add(item);
            return list;
        }

        /// <summary>
        /// Liste der Messwerte die im DTM angezeigt werden
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Liste der Messwerte die im DTM angezeigt werden")]
        [UsedVariables("")]
        public override MvItemInfoList MeasValueList(DtmMethodArgument arg)
        {
            // Delegates, so MeasValueList and MeasValueWindowList always return the same four
            // items; changing one changes both.
            return MeasValueWindowList(arg);
        }

        /// <summary>
        /// No trend is offered for any sub-device type id.
        /// </summary>
        public override bool DtmTrendAvailable(string subDeviceTypeId)
        {
            return false;
        }

        public override string GetCompactMvDisplayName(DtmContext context)
        {
            // The compact display name is empty for every context.
            return "";

        }

        /// <summary>
        /// Erzeugt den Fragetext beim Reset auf Kaltstart bzw. Default
        /// </summary>
        /// <param name="resetInfo"></param>
        /// <param name="devData"></param>
        /// <param name="dictionary"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override string ResetQuestionText(string resetInfo, InstanceVariables devData, TextProvider dictionary, DtmContext context)
        {
            // resetInfo must be an XML text whose root element carries an integer "id" attribute;
            // a missing or non-numeric id makes int.Parse throw.
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external resources that the document refers
            // to.
            doc.XmlResolver = null;
            doc.LoadXml(resetInfo);
            int id = int.Parse(doc.DocumentElement.GetAttribute("id"));
            string result = "";
            // For example "<reset id=\"6\"/>" yields text "180", id 1 depends on the parent bus,
            // and any other id returns the empty string.
            switch (id)
            {
                case 1:
                    string parentBus = context.BusTypeParent;
                    // Exact, case-sensitive comparison: only a parent bus of "MODBUS_SL" gets the
                    // sensor factory-settings question, every other bus gets the shorter warning.
                    if (parentBus == "MODBUS_SL")
                        result = dictionary.Text("dev1_sId_120302_141643"); /*Durchgeführte Änderungen gehen verloren. Wollen sie wirklich die Werkseinstellung des Sensors zurück schreiben?*/
                    else
                        result = dictionary.Text("dev1_sId_120531_095622"); /*Durchgeführte Änderungen gehen verloren. */
                    break;

                case 6:
                    result = dictionary.Text("180");
                    break;
            }
            return result;
        }


        /// <summary>
        /// Shows an OK/Cancel question; the change may go ahead only when the user answers OK, any
        /// other result returns false.
        /// </summary>
        [UsedFunctions("")]
        [DtmFunction("")]
        [UsedVariables("ScalingFormat")]
        public bool InterfacePreChangeCheck(DtmMethodArgument arg)
        {
            VvoDialogResult result = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("dev1_sId_120302_142003"), VvoMessageBoxButtons.OKCancel);
            if (result == VvoDialogResult.OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Erzeugt formatierte Firmware-Version
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("FirmwareVersion")]
        [UsedFunctions("")]
        [DtmFunction("Erzeugt formatierte Firmware-Version")]
        public override string GetFirmwareVersionAscii(DtmMethodArgument arg)
        {
            // Three outcomes: an empty string when the variable does not exist, "---" when it
            // exists but is not fully loaded, otherwise the text formatted by DeviceVersionInfo.
            string firmwareVersion = "";
            InstanceVariable vFirmwareVersion = arg.Variables.GetVariable("FirmwareVersion");
            if (vFirmwareVersion != null)
            {
                if (vFirmwareVersion.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                {
                    DeviceVersionInfo version = new DeviceVersionInfo(vFirmwareVersion.ValueStr, false, true);
                    firmwareVersion = version.ToString();
                }
                else
                {
                    firmwareVersion = "---";
                }
            }
            return firmwareVersion;
        }

        /// <summary>
        /// Values are explicit and start at 1, so 0 is not one of the named members.
        /// </summary>
        public enum InputEbSelection
        {
            LinPercent = 1,
            Percent = 2,
            Physical = 3,
            Scaled = 4
        }

        /// <summary>
        /// Auswahlliste die möglichen Registerbereiche
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("Auswahlliste die möglichen Registerbereiche")]
        [DDExportableList]
        public SelectionList RegisterRangeList(DtmMethodArgument arg)
        {
            // Keys are strings "0" to "2" mapping to the three Modbus register areas.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", "Coils"));
            list.Items.Add(new SelctionListItem("1", "Input Registers"));
            list.Items.Add(new SelctionListItem("2", "Holding Registers"));
            return list;
        }

        /// <summary>
        /// Erzeugt die Auswahlliste für die Anzahl der Stopbits;
        /// </summary>
        /// <param name="arg">Argument</param>
        /// <returns>Auswahlliste</returns>
        [DtmFunction("Rs232StoppBits")]
        [UsedVariables("")]
        public override SelectionList Rs232StoppBitsList(DtmMethodArgument arg)
        {
            // Keys are codes that differ from the displayed counts: one stop bit is stored as 0
            // and two as 2, and there is no key 1.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, "1"));
            list.Items.Add(new SelctionListItem(2, "2"));
            return list;
        }

        /// <summary>
        /// Erzeugt die Auswahlliste für die Baudrate.
        /// </summary>
        /// <param name="arg">Argument</param>
        /// <returns>Auswahlliste</returns>
        [DtmFunction("Rs232Baudrate")]
        [UsedVariables("")]
        public override SelectionList Rs232BaudrateList(DtmMethodArgument arg)
        {
            // Keys are device codes that do not grow in step with the rate, for example choosing
            // 9600 writes 15 and 57600 writes 21.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(9, "1200"));
            list.Items.Add(new SelctionListItem(12, "2400"));
            list.Items.Add(new SelctionListItem(13, "4800"));
            list.Items.Add(new SelctionListItem(15, "9600"));
            list.Items.Add(new SelctionListItem(16, "19200"));
            list.Items.Add(new SelctionListItem(17, "38400"));
            list.Items.Add(new SelctionListItem(21, "57600"));
            return list;
        }

        /// <summary>
        /// Byte-Reihenfolge Big Endian (ABCD), Middle Endian(CDAB or BADC), Little Endian(DCBA)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("Byte-Reihenfolge Big Endian (ABCD), Middle Endian(CDAB or BADC), Little Endian(DCBA)")]
        public SelectionList FloatingPointFormatList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            // Keys run from "0" to "3"; only CDAB uses a literal label, the other three come from
            // the dictionary.
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("dev1_sId_110927_151942"))); /* BE */
            list.Items.Add(new SelctionListItem("1", "CDAB"));
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("dev1_sId_110927_152025"))); /* ME1*/
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("dev1_sId_110927_152212"))); /* LE */
            return list;
        }


        [DtmFunction("Levelmaster: Anzahl Messwerte")]
        [UsedVariables("")]
        public SelectionList LevelMasterValuesList(DtmMethodArgument arg)
        {
            // Each label is the count prefixed to a localized word, e.g. key "2" shows "2 "
            // followed by text 2001.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("1", "1 " + arg.Dictionary.Text("38")));   /* 1 Messwert*/
            list.Items.Add(new SelctionListItem("2", "2 " + arg.Dictionary.Text("2001"))); /* 2 Messwerte*/
            return list;
        }

        /// <summary>
        /// Builds one ImportCheckItem row per compared property and returns false as soon as any
        /// row is marked NotCompatible; Warning rows leave the result true. result is always
        /// replaced by a new array, and the Met6xx branch may write defaults into both variable
        /// sets.
        /// </summary>
        public override bool CheckImportData(DtmMethodArgument arg, ImportMode mode, InstanceVariables importData, ref ImportCheckItem[] result)
        {
            bool success = true;
            System.Collections.ArrayList items = new System.Collections.ArrayList();
            // Both lookups dereference the variable directly, so SubDeviceType must exist in the
            // imported and in the current set.
            ZalvarenSubDeviceId importSubType = new ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);
            ZalvarenSubDeviceId currSubType = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);

            // Sensorkennung prüfen
            ImportCheckItem item = new ImportCheckItem();
            item.Label = arg.Dictionary.Text("3922");
            item.CurrentValue = arg.Variables.GetVariable("DeviceTag").ValueStr;
            item.ImportValue = getImportValue("DeviceTag", importData, arg);
            items.Add(item);

            // Seriennummer prüfen
            item = new ImportCheckItem();
            item.Label = arg.Dictionary.Text("1099");
            item.CurrentValue = arg.Variables.GetVariable("Serialnumber").ValueStr;
            item.ImportValue = getImportValue("Serialnumber", importData, arg);
            items.Add(item);

            // Muß Geräteklasse übereinstimmen?
            item = new ImportCheckItem();
            item.Label = arg.Dictionary.Text("28");
            item.CurrentValue = arg.Variables.GetVariable("DeviceName").ValueStr;
            item.ImportValue = getImportValue("DeviceName", importData, arg);
            item.IsRelevant = true;
            // Compatibility is decided by the DeviceTypeNo of the sub-device ids, not by the
            // DeviceName strings shown in the row.
            if (importSubType.DeviceTypeNo != currSubType.DeviceTypeNo)
            {
                item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
                success = false;
            }
            items.Add(item);

            // Firmwareversion prüfen
            item = new ImportCheckItem();
            item.Label = arg.Dictionary.Text("2223");
            // The current side is formatted through DeviceVersionInfo and compared as a string
            // with the import side; a mismatch only warns, and only when the current firmware
            // value is fully loaded.
            DeviceVersionInfo versionInfo = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr);
            item.CurrentValue = versionInfo.ToString();
            item.ImportValue = getImportValue("FirmwareVersion", importData, arg);
            item.IsRelevant = true;
            if ((item.CurrentValue != item.ImportValue) && (arg.Variables.GetVariable("FirmwareVersion").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded))
            {
                item.Message = arg.Dictionary.Text("dev3_sId_22"); /*Die Firmware-Version weicht ab. Es können funktionale Unterschiede zum geladenen Parameter-Dokument bestehen. */
                item.MessageType = 1;
                item.Compatibility = ImportCheckItem.CompatibilityState.Warning;
            }
            items.Add(item);

            // MET: Seriell Controller prüfen in Abhängigkeit von der SubDevicType prüfen
            if (importSubType.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
            {
                if (currSubType.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
                {
                    // Wenn beim KA Sensor der Seriell-Controller noch nicht gesetzt ist, dann RS232 Default voreinstellen
                    if (arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt == 0)
                        arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt = (int)SerialControllerSelection.RS232;
                    // Wenn die Datei keinen Seriell-Controler Eintrag hat, dann wird dieser auf RS232 vorbelegt
                    if (importData.GetVariable("CommunicationHardwareSel").ValueInt == 0)
                        importData.GetVariable("CommunicationHardwareSel").ValueInt = (int)SerialControllerSelection.RS232;
                    // beide Controller müssen gleich sein
                    item = new ImportCheckItem();
                    item.Label = arg.Dictionary.Text("31060");
                    item.ImportValue = getImportValue("CommunicationHardwareSel", importData, arg);
                    // The current side is read through getImportValue too, so both columns are
                    // formatted the same way.
                    item.CurrentValue = getImportValue("CommunicationHardwareSel", arg.Variables, arg);
                    item.IsRelevant = true;
                    items.Add(item);
                    if (arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt != importData.GetVariable("CommunicationHardwareSel").ValueInt)
                    {
                        item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
                        success = false;
                    }
                }
                else
                {
                    // Here item still refers to the firmware row, so that row is the one marked
                    // NotCompatible when a Met6xx file meets a non-Met6xx sensor.
                    item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
                    success = false;
                }
            }

            // Only device type ids "160391" and "161391" get the SIL and communication rows.
            if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391")						// FIELDPEPR - SIL/HART prüfen
            {
                item = new ImportCheckItem();
                item.Label = arg.Dictionary.Text("31376");  // SIL Approval */
                // The two sides come from different formatters and are compared as strings, so any
                // text difference counts as incompatible.
                item.CurrentValue = DocumentationUtil.FormattedVariableValue("ApprovalSil", arg);
                item.ImportValue = getImportValue("ApprovalSil", importData, arg);
                item.IsRelevant = true;

                if ((item.CurrentValue != item.ImportValue))
                {
                    item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
                    success = false;
                }
                items.Add(item);


                // importData is wrapped in a new DtmMethodArgument so IsCommunicationHart can
                // evaluate the imported values the same way as the current ones.
                bool bIsHartIn = IsCommunicationHart(new DtmMethodArgument(importData)); // importierte Daten sind Hart? //
                bool bIsHartCurrent = IsCommunicationHart(arg);  // aktuelle Daten sind Hart?  //
                item = new ImportCheckItem();
                item.Label = arg.Dictionary.Text("7339"); /* Communication */
                item.CurrentValue = (bIsHartCurrent ? arg.Dictionary.Text("1") : arg.Dictionary.Text("2"));
                item.ImportValue = (bIsHartIn ? arg.Dictionary.Text("1") : arg.Dictionary.Text("2"));
                item.IsRelevant = true;

                // Only a Hart file into a non-Hart device is refused; a non-Hart file into a Hart
                // device still passes this row.
                if (bIsHartIn && !bIsHartCurrent) // wenn Import Hart ist und Current Communication ist nicht Hart, dann kann nicht importiert werden //
                {
                    item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
                    success = false;
                }
                items.Add(item);

            }

            // The untyped ArrayList is copied into a typed array that replaces whatever result
            // held before.
            result = new ImportCheckItem[items.Count];
            items.CopyTo(result);

            return success;

        }

        /// <summary>
        /// Copies each imported variable's value into the matching current variable and marks it
        /// offline changed, after a chain of skip rules; it returns true for every input.
        /// </summary>
        public override bool ImportData(InstanceVariables import, DtmMethodArgument arg, ImportDataOptions options)
        {
            // Read as an integer because each parameter's CheckVersion below filters by this
            // firmware number.
            int firmwareVersion = arg.Variables.GetVariable("FirmwareVersion").ValueInt;
            // RS232 stays the controller type when the current set has no CommunicationHardwareSel
            // variable.
            int communicationType = (int)SerialControllerSelection.RS232; // Default!
            if (arg.Variables.GetVariable("CommunicationHardwareSel") != null)
                communicationType = arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt;

            System.Collections.ArrayList readOnlyVars = new System.Collections.ArrayList();
            // ResetSel is never imported, since writing it would trigger a cold and then a default
            // start.
            readOnlyVars.Add("ResetSel"); // Der darf auf keinen Fall importiert werden (einmal Kalt- dann Defaultstart!)

            foreach (InstanceVariable variable in import.Variables)
            {

                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter param = arg.ParameterList.Items.GetItemByName(variable.ID);
                // Variables without a parameter definition or without a current counterpart are
                // skipped.
                if (param == null)
                {
                    continue;
                }
                InstanceVariable currVaribable = arg.Variables.GetVariable(variable.ID);
                if (currVaribable == null)
                {
                    continue;
                }
                // Values still at default status in the file do not overwrite current values.
                if (variable.Status == InstanceVariables.InstanceDataStatusTypes.defaultData)
                {
                    continue;
                }
                // The tag is taken over only when the caller asks for it through
                // options.ImportTag.
                if (!options.ImportTag)
                {
                    if (variable.ID == "DeviceTag")
                        continue;
                }
                if (!param.CheckVersion(firmwareVersion))
                {
                    continue;
                }
                if (readOnlyVars.Contains(currVaribable.ID))
                {
                    continue;
                }
                // Read-only parameters, and parameters with no TransactionName that have a FileNo
                // property, are skipped.
                if (((bool)param.GetPropertyValue("ReadOnly", false) ||
                    (((string)param.GetPropertyValue("TransactionName", "") == "") &&
                    (param.PropertyList.GetItemByName("FileNo") != null))) &&
                     !readOnlyVars.Contains(currVaribable.ID))
                {
                    continue;
                }

                string contextAlt = (string)param.GetPropertyValue("ParameterContext", "");
                // With the SER controller, parameters whose ParameterContext is "Communication" or
                // "Mail" keep their current values.
                if ((communicationType == (int)SerialControllerSelection.SER) && ((contextAlt == "Communication") || (contextAlt == "Mail")))
                {
                    continue;
                }

                // The value string is copied first and marked offline changed; array variables
                // then also take over their elements through ImportFrom.
                currVaribable.ValueStr = variable.ValueStr;
                currVaribable.SetOfflineChanged();
                if (currVaribable is InstanceVariableArray)
                    (currVaribable as InstanceVariableArray).ImportFrom(variable as InstanceVariableArray, true);
            }
            // Skipped variables are not reported; the caller always gets true.
            return true;
        }
    }
}
