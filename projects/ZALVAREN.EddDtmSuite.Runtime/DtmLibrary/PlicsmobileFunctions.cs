using System;
using System.Collections.Generic;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using System.Security.Cryptography;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class PlicsmobileFunctions : MetScanPrMethods
    {
       public PlicsmobileFunctions()
       {
       }

       /// <summary>
       /// Hier kann die Anzeige der Konfiguration-Page gesteuert werden
       /// true = die Page wird angezeigt (soll auch auf false gesetzt werden, falls die Page auf einem bestimmten Gerätetyp nicht sichtbar sein soll)
       /// false = die Page wird ausgeblendet
       /// </summary>
       /// <returns></returns>
        public override bool ConfigPageVisible(DtmContext context)
       {
           // The configuration page is never shown for this device type.
           return false;
       }

        public override string GetChangeCounterList(DtmMethodArgument arg)
        {
            // Comma-separated names without spaces. The list covers the EB, MB and SB counters
            // plus three file counters.
            return "ChangeCounterEb,ChangeCounterMb,ChangeCounterSb,ChangeCounterFile1,ChangeCounterFile2,ChangeCounterFile3";
           
        }

       /// <summary>
       /// Ermittelt die Liste der Future-Variablen für die Anzeige auf der Diagnose-Seite.
       /// </summary>
       /// <param name="arg"></param>
       /// <returns></returns>
       [UsedVariables("")]
       [DtmFunctionAttribute("Liste der Diagnosewerte die auf der Diagnode-Page angezeigt werden (momentan nur für MET gültig!)")]
       [UsedFunctions("")]
       public override MvItemInfoList DiagValuePageList(DtmMethodArgument arg)
       {
           //Liste wie ein DeviceInfo-Page ist: es werden 5 Informationsgruppen angezeigt (Netz, DeviceStatus, 4 Messstellen) 

           MetScanPrMethods emf = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;

           MvItemInfoList list = new MvItemInfoList();
           list.Blocks = new MvItemInfoListCollection();
           list.DiagLogFiles = true; // diese Page wird exportiert

          
           //1.Informationsblock: HF-Modul //Name muss eindeutig sein solle mit z.B. "NetInformation" anfangen (für DTMAssistent!!!)      
           MvItemInfoList blockNet = new MvItemInfoList();
           // Block names must be unique. This one is a path to the same variable used for the
           // upload information.
           blockNet.Name = "SB_001/NetInformation"; //gleiche Variable wie UP_INFORMATION (siehe unter PrddiName); 
           blockNet.Label = arg.Dictionary.Text("editor1_sId_358"); // modul info
           blockNet.ContentType = "NetInfo";
           list.Blocks.Add(blockNet);

           //hier werden die Items und Variable für Net Information angegenben
           MvItemInfo itemSignal = new MvItemInfo("SB_001/SIGNAL", arg.Dictionary.Text("7306"));
           itemSignal.ContentType = "Value";
           blockNet.Items.Add(itemSignal);
           MvItemInfo itemNetProv = new MvItemInfo("SB_001/PROVIDER_NAME", arg.Dictionary.Text("6403"));
           itemNetProv.ContentType = "Variable";
           blockNet.Items.Add(itemNetProv);
           MvItemInfo itemRoaming = new MvItemInfo("SB_001/ROAMING_ACTIVE", arg.Dictionary.Text("editor1_sId_361"));
           itemRoaming.ContentType = "Variable";
           blockNet.Items.Add(itemRoaming);
           MvItemInfo itemNetConnType = new MvItemInfo("SB_001/NET_CONNECTION_TYPE", arg.Dictionary.Text("editor1_sId_360"));
           itemNetConnType.ContentType = "Variable";
           blockNet.Items.Add(itemNetConnType);
           MvItemInfo itemNetState = new MvItemInfo("SB_001/NET_STATE", arg.Dictionary.Text("3854"));
           itemNetState.ContentType = "Variable";
           blockNet.Items.Add(itemNetState);
           MvItemInfo itemImei = new MvItemInfo("SB_001/IMEI_NUMBER", arg.Dictionary.Text("editor1_sId_121012_135433"));
           itemImei.ContentType = "Variable";
           blockNet.Items.Add(itemImei);

           // The SIM card ID and stationary-data items are added only when version "U" is
           // compatible. Otherwise the net block ends with the IMEI.
           if (emf.IsCompatibleVersion("U", arg.Variables))
           {
               MvItemInfo itemSimCardId = new MvItemInfo("SB_001/SIMCARD_ID", arg.Dictionary.Text("Editor1_sId_140806_143713"));
               itemSimCardId.ContentType = "Variable";
               blockNet.Items.Add(itemSimCardId);
               MvItemInfo itemSimCardStatData = new MvItemInfo("SB_001/SIMCARD_STATIONARYDATA", arg.Dictionary.Text("Editor1_sId_140806_143730"));
               itemSimCardStatData.ContentType = "Variable";
               blockNet.Items.Add(itemSimCardStatData);
           }

           //2.Informationsblock: Gerätestatus
           MvItemInfoList blockStatus = new MvItemInfoList();
           blockStatus.Name = "DeviceStatus/STATUS"; //diese Information steht im UPLOAD INFO 
           blockStatus.Label = arg.Dictionary.Text("3606");
           blockStatus.ContentType = "DeviceStatus";
           list.Blocks.Add(blockStatus);

           //hier werden die Items und Variable für Status angegenben 
           MvItemInfo itemStatus = new MvItemInfo("DeviceStatus/STATUS", arg.Dictionary.Text("3606"));
           itemStatus.ContentType = "Status";
           blockStatus.Items.Add(itemStatus);
           // Serial number and firmware are plain variable names without a block path, as noted
           // for the upload info.
           MvItemInfo itemSerialNumber = new MvItemInfo("Serialnumber", arg.Dictionary.Text("1099")); //serial number im upload info "UploadInfo/SerialNumber" --> Name nur die Variable!!!!
           itemSerialNumber.ContentType = "Variable";
           blockStatus.Items.Add(itemSerialNumber);                    
           MvItemInfo itemFirmware = new MvItemInfo("FirmwareVersion", arg.Dictionary.Text("2223"));
           itemFirmware.ContentType = "Variable";
           blockStatus.Items.Add(itemFirmware);

           MvItemInfo itemVoltage = new MvItemInfo("SB_001/INTERNAL_VOLTAGE", arg.Dictionary.Text("editor1_sId_420"));
           itemVoltage.ContentType = "Value";
           blockStatus.Items.Add(itemVoltage);

           // Battery load is shown only when version "S" is compatible.
           if (emf.IsCompatibleVersion("S", arg.Variables))
           {
               MvItemInfo itemLoad = new MvItemInfo("SB_001/Battery_Load", arg.Dictionary.Text("editor1_sId_120413_112500")); 
               itemLoad.ContentType = "Value";
               blockStatus.Items.Add(itemLoad);
           }


           //3.Informationsblock: Messtellen 1-4: (jede Messtelle hat 1Informationsblock)
           int mstCount = arg.Variables.GetVariable("MaxMstCount").ValueInt;
           // erst für alle Messtellen die Blöcke anlegen
           for (int mstNo = 1; mstNo <= mstCount; mstNo++)
           {
               DtmMethodArgument argMst = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, mstNo);
               //Informationsblock für die Messtelle anlegen
               int fbBlockNo = BlockNoFromItemNo(mstNo, "FB", "", arg.Context.DeviceTypeId);//Blocknr FB
               MvItemInfoList blockMst = new MvItemInfoList();
               blockMst.Name = "MST_" + mstNo.ToString("000");
               blockMst.Label = arg.Dictionary.Text("4342");
               blockMst.ContentType = "MeasLoop"; //für Icon nötig
               blockMst.ItemNo = mstNo;
               list.Blocks.Add(blockMst);

               MvItemInfo itemMstStatus = new MvItemInfo("MST_" + mstNo.ToString("000") + "/MstSTATUS", arg.Dictionary.Text("3854"));
               blockMst.Items.Add(itemMstStatus);

               int ebBlockNo = BlockNoFromItemNo(mstNo, "EB", "", arg.Context.DeviceTypeId);//Blocknr EB              
               // The name stays "EB_001". The EB actually addressed comes from the BlockNo and
               // BlockType set below, which is why these must be assigned explicitly.
               MvItemInfo itemSensType = new MvItemInfo("EB_001/EbSensorTypeText", arg.Dictionary.Text("3303"));
               itemSensType.ContentType = "Value";
               itemSensType.BlockNo = ebBlockNo; // wird schon automatisch gesetzt, muss aber sein     
               itemSensType.BlockType = "EB"; //diese variable zum EB hin!!!!
               blockMst.Items.Add(itemSensType);

               MvItemInfo itemSensTag = new MvItemInfo("EB_001/EbSensorTag", arg.Dictionary.Text("2902"));
               itemSensTag.ContentType = "Value";
               itemSensTag.BlockNo = ebBlockNo; // wird schon automatisch gesetzt, muss aber sein     
               itemSensTag.BlockType = "EB"; //diese variable zum EB hin!!!!
               blockMst.Items.Add(itemSensTag);

               MvItemInfo itemSensSerialNumber = new MvItemInfo("EB_001/EbSensorSerialnumberText", arg.Dictionary.Text("1099"));
               itemSensSerialNumber.ContentType = "Value";
               itemSensSerialNumber.BlockNo = ebBlockNo; // wird schon automatisch gesetzt, muss aber sein     
               itemSensSerialNumber.BlockType = "EB"; //diese variable zum EB hin!!!!
               blockMst.Items.Add(itemSensSerialNumber);

               // This item name refers to the current measuring point, like the status
               // item above, which uses mstNo.
               MvItemInfo itemMeasValue = new MvItemInfo("MST_" + mstNo.ToString("000") + "/MW_phys", arg.Dictionary.Text("3804"));
               itemMeasValue.ContentType = "Value";
               blockMst.Items.Add(itemMeasValue);
               
           }
        // The two statistics blocks are added after all measuring-point blocks, so they always
        // come last in Blocks.
        MvItemInfoList blockStatistics = new MvItemInfoList();
        blockStatistics.Name = "Statistics";
        blockStatistics.Label = arg.Dictionary.Text("Editor2_sId_4x");              
        blockStatistics.ContentType = "Statistics";
        list.Blocks.Add(blockStatistics);

        MvItemInfoList blockNetStatistics = new MvItemInfoList();
        blockNetStatistics.Name = "NetStatistics";
        blockNetStatistics.Label = arg.Dictionary.Text("Editor2_sId_5x");              
        blockNetStatistics.ContentType = "NetStatistics";
        list.Blocks.Add(blockNetStatistics);

           

           return list;

       }
        /// <summary>
        /// Parameter das die Information gibt ob das DTM-Fenster Starten des Schritt-für-Schrittassitenten
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("")]
        [DtmFunctionAttribute("Button für Anwendung sichtbar")]
        [UsedVariables("")]
        public bool StartSIMPinAssistent(DtmMethodArgument arg)
        {
            // The SIM PIN assistant button is always visible.
            return true; 
        }

        public override string SgHeaderTextCol2(DtmMethodArgument arg)
        {
            return "";
        }
        [UsedFunctions("")]
        [DtmFunctionAttribute("Messstelle ist aktiv")]
        [UsedVariables("")]
        public override bool IsMstActive(DtmMethodArgument arg)
        {
            bool active = false;

            // Only block numbers 1 to 4 count as active measuring points. Zero, negative and
            // higher numbers return false.
            if (arg.BlockNo > 0 && arg.BlockNo <= 4)
                active = true;

            return active;
        }

        /// <summary>
        /// die Messwerte die Registerkarten ist im PLICSMobile normalerweise nicht sichtbar
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunctionAttribute("Liste der Messwerte die im DTM angezeigt werden")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override MvItemInfoList MeasValueList(DtmMethodArgument arg)
        {
            MvItemInfoList list = new MvItemInfoList();
            list.Blocks = new MvItemInfoListCollection();

            int countMst = arg.Variables.GetVariable("MaxMstCount").ValueInt;
            // Only measuring point 1 is built here, whatever MaxMstCount holds. The four items use
            // MeasValueTypeText indexes 0 to 3.
            int mstNo = 1;
            DtmMethodArgument argMst = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, mstNo);
            MvItemInfoList blockMst = new MvItemInfoList();
            blockMst.Name = "MST_" + mstNo.ToString("000");
            blockMst.Label = "";
            blockMst.ItemNo = mstNo;
            MvItemInfo itemMW = new MvItemInfo("MW_phys", MeasValueTypeText(0, arg.Dictionary));
            blockMst.Items.Add(itemMW);
            itemMW = new MvItemInfo("MW_proz", MeasValueTypeText(1, arg.Dictionary));
            blockMst.Items.Add(itemMW);
            itemMW = new MvItemInfo("MW_linproz", MeasValueTypeText(2, arg.Dictionary));
            blockMst.Items.Add(itemMW);
            itemMW = new MvItemInfo("MW_skal", MeasValueTypeText(3, arg.Dictionary));
            blockMst.Items.Add(itemMW);
            list.Blocks.Add(blockMst);
            return list;
        }
        /// <summary>
        /// gibt die Einheit (Code) des EB zurück LogacalOperator wird aber eigentlich auch verwendet
        /// </summary>
        /// <param name="ebNo"></param>
        /// <param name="variables"></param>
        /// <returns></returns>
        [UsedFunctions("")]
        [DtmFunctionAttribute("Einheitencode für EB")]
        [UsedVariables("")]
        public int GetUnitForInputValue(int ebNo, InstanceVariables variables)
        {
            int code = 0;
            // A missing EbUnitSel for this EB yields code 0 rather than an exception.
            InstanceVariable variable = variables.GetVariable("EbUnitSel", "EB", ebNo);
            if (variable != null)
                code = variable.ValueInt;

            return code;

        }
        
        [DtmFunctionAttribute("Text für MB Betriebsart")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override string GetMbBaText(int mbMode, int mbType, int mbNo, InstanceVariables variables, TextProvider texte, String subDevTypeId)
        {
            String BAName = "";

            // The three type checks are independent ifs, so an unknown type or an unlisted mode
            // leaves the text empty.
            if (mbType == (int)MbTypes.Spin) //Binär
            {
                // For Spin, modes 1 and 2 deliberately map to the same "active" text.
                if (mbMode == 1) //wegen SPIN-Inkompatibilität (soll aber nur "aktiv" oder "inaktiv" heißen)
                    BAName = texte.Text("6436"); //aktiv
                if (mbMode == 2) //wegen SPIN-Inkompatibilität (soll aber nur "aktiv" oder "inaktiv" heißen)
                    BAName = texte.Text("6436"); //aktiv
 
                if (mbMode == 0)
                    BAName = texte.Text("6303"); //Automatik
            }
            if (mbType == (int)MbTypes.Relay) //Binär
            {
                if (mbMode == 1)
                    BAName = texte.Text("6305"); //Hand aktiv

                if (mbMode == 0)
                    BAName = texte.Text("6306"); //Hand automatik
            }
            if (mbType == (int)MbTypes.CurrentOut) //Messausgang 
                BAName = texte.Text("6264");

            return BAName;
        }
                
        /// <summary>
        /// gibt den Doku-Text für die Hysterese des MB zurück (experimentelle Funktion die noch nicht 100%ing funizt (besonders für Analogausgang))
        /// </summary>
        /// <param name="MbNo"></param>
        /// <param name="variables"></param>
        /// <param name="texte"></param>
        /// <returns></returns>
        [DtmFunctionAttribute("Doku-Text zur Beschreibung der MB Hysterese")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override string GetMbHystBezug(int MbNo, InstanceVariables variables, TextProvider texte)
        {
            string sBezug = "";
            double RangeMinDbl = 0;
            double RangeMaxDbl = 0;
            string HystText = texte.Text("6098"); //Hystrese                   
            string UnitTxt = "";
            int nDiag = 2; //Anzahl der Nachkommastellen fürs Doku
            int inputEB = variables.GetVariable("MbSourceBlock", "MB", MbNo).ValueInt;

            // Only sources 3 and 4 produce a text. Every other MbSourceBlock value returns an
            // empty string. The same source number also selects the EB whose unit and range are
            // read.
            switch (inputEB) //dritte/vierte Messwert EB wird in der DTM nicht berücksichtigt deswegen hier raus
            {
                case 3: //3.MW des EB (physikalischer Wert)

                    UnitTxt = DtmMethodsBase.UnitString(variables.GetVariable("EbUnitSel", "EB", inputEB).ValueInt, "VVO2");
                    RangeMaxDbl = variables.GetVariable("EbRangeMax", "EB", inputEB).ValueDbl;
                    RangeMinDbl = variables.GetVariable("EbRangeMin", "EB", inputEB).ValueDbl;
                   
                    // The hysteresis is stored as a percentage of the EB range and shown here as
                    // an absolute value in the EB unit. Example: range 0 to 5 and MbHysteresis 2
                    // give |0 - 5| / 100 * 2 = 0.10, printed with two decimals. Abs makes the
                    // result independent of which bound is larger.
                    sBezug = HystText + "   " + DocumentationUtil.FormattedValue(((System.Math.Abs(RangeMinDbl - RangeMaxDbl) / 100.0) * variables.GetVariable("MbHysteresis", "MB", MbNo).ValueDbl), nDiag) + " " + UnitTxt;
                    break;

                case 4: //4.MW des EB (skalierter Wert)
                    // For source 4 the text is produced only when version "R" is compatible.
                    // Otherwise sBezug stays empty.
                    if (IsCompatibleVersion("R", variables)) //EB Messwert 4
                    {
                        UnitTxt = DtmMethodsBase.UnitString(variables.GetVariable("EbUnitSel", "EB", inputEB).ValueInt, "VVO2");
                        RangeMaxDbl = variables.GetVariable("EbRangeMax", "EB", inputEB).ValueDbl;
                        RangeMinDbl = variables.GetVariable("EbRangeMin", "EB", inputEB).ValueDbl;
                        // Unlike case 3, this uses RangeMax - RangeMin without Abs. Example: range
                        // 0 to 200 and hysteresis 1.5 give 3.00.
                        sBezug = HystText + "   " + DocumentationUtil.FormattedValue((RangeMaxDbl - RangeMinDbl) / 100.0 * variables.GetVariable("MbHysteresis", "MB", MbNo).ValueDbl, nDiag) + " " + UnitTxt;
                    }

                    break;
            }

            return sBezug;
        }

        [UsedFunctions("")]
        [DtmFunctionAttribute("DTM Trend verfügbar")]
        [UsedVariables("")]
        public override bool DtmTrendAvailable(String subDeviceTypeId)
        {
            return false;
        }

        [UsedFunctions("MbType")]
        [UsedVariables("MaxMbCount,MbType")]
        [DtmFunctionAttribute("")]         
        public bool PowerSavingModeAvailable(DtmMethodArgument arg)
       {
           bool powerSavingFlag = true;
           // MaxMbCount is read again on every pass. MB numbers run from 1 up to and including
           // that count.
           for (int i = 1; i <= arg.Variables.GetVariable("MaxMbCount").ValueInt; i++)
           {
               InstanceVariable variable = arg.Variables.GetVariable("MbType", "MB", i);
               // MBs without an MbType variable are skipped. Type 2 or 3 on any single MB switches
               // power saving off for the whole device.
               if (variable != null)
                   if (variable.ValueInt == 3 || variable.ValueInt == 2)// im PLICSMobile ist der Analogausgang auf Stromausgang fixiert!!!
                   {
                       powerSavingFlag = false;
                       break;
                   }
           }
           return powerSavingFlag;
       }

        [DtmFunctionAttribute("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public override bool HardwareExchangeSupported(DtmContext context)
        {
            //Hardwaretausch unterstützt, PLICSMobile-Fenster zeigt dann einen Kurzinfotext über die Anwendung des Assistenten
            return true;
        }
        [UsedFunctions("")]
        [UsedVariables("")]
        [DtmFunctionAttribute("Enabled für PppModemApn")]
        public override bool PppModemApnEnabled(DtmMethodArgument arg)
        {
            // The APN is always editable here.
            return true; // im PLICSMobile ist dieses Variable auch editierbar!!!!
        }

        [UsedFunctions("")]
        [UsedVariables("PppModemInitString,PppModemApn")]
        [DtmFunctionAttribute("Post Load für PppModemInitString")]
        public void GetPppModemApnPostUpload(DtmMethodArgument arg)
        {
            // Leading and trailing blanks are trimmed first, so a padded init string still matches
            // the prefix check below.
            String str = arg.Variables.GetVariable("PppModemInitString").ValueStr.Trim();

            if (str == "AT")
                arg.Variables.GetVariable("PppModemApn").ValueStr = "";

            // Init strings of the form "AT+CGDCONT=1,IP,<apn>" carry the access point after the
            // 16-character prefix. For example, "AT+CGDCONT=1,IP,internet" gives "internet". Any
            // other string, including a bare "AT", leaves PppModemApn empty through the else
            // branch.
            if (str.StartsWith("AT+CGDCONT=1,IP,"))
                arg.Variables.GetVariable("PppModemApn").ValueStr = str.Substring(16);
            else
                arg.Variables.GetVariable("PppModemApn").ValueStr = ""; // Bankrott (z.B. AT!E!--> Tischgerät; im Prinzip nicht möglich)


            // The status is set on every call, even when the APN ends up empty, so the value is
            // always marked as written by the DTM after an upload.
            arg.Variables.GetVariable("PppModemApn").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
        }

        /// <summary>
        /// enum für die einzelnen Eingangsdaten für die MB-Zuweisung Setzt genau die 3 Wert für MW_phys, MW_proz und MW_skal voraus
        /// </summary>
        public enum InputEbSelection
        {
            /// <summary>
            /// The numbers follow the input source selection of the MB, not the order of
            /// declaration. Percent is 2 and LinPercent is 1.
            /// </summary>
            Percent = 2,   // Spin1 ist im Input "Linearisiert %", also muss die Hysterese immer im Prozent sein
            LinPercent = 1, // Spin1 ist im Input Linearisiert %, also muss die Hysterese immer im Prozent sein
            Physical = 3, // Physikalischer Wert
            Scaled = 4    // Skalierter Wert
        };

        /// <summary>
        /// gibt die Einheit (Code) des EB zurück, wobei CbValueSel, als Angabe welcher EB verwendet wird steht
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="mstNo"></param>
        /// <param name="CbValueSel"></param>
        /// <returns></returns>
        [UsedFunctions("")]
        [UsedVariables("EbUnitSel")]
        [DtmFunctionAttribute("")]
        public override int CbValueSelUnit(DtmMethodArgument arg, int mstNo, int CbValueSel)
        {
            int unitCode = 0;

            // Values outside 0 to 3 return unit code 0. Cases 0 and 3 read the unit of EB 3 and EB
            // 4 respectively, regardless of mstNo.
            switch (CbValueSel)
            {
                case 0: //GAS
                    unitCode = arg.Variables.GetVariable("EbUnitSel", "EB", 3).ValueInt;
                    break;
                case 1: // % linearisiert
                    // Both percentage selections report the fixed unit code 57.
                    unitCode = 57; // Wert is hardgeconded im PREcS!
                    break;
                case 2: //% ScaledOut (wird eigentlich vermieden im richtigen DTM)
                    unitCode = 57; // Wert is hardgeconded im PREcS!
                    break;
                case 3: //User defined physical value
                    unitCode = arg.Variables.GetVariable("EbUnitSel", "EB", 4).ValueInt;
                    break;
            } // switch
            return unitCode;
        }
        [DtmFunctionAttribute("")]
        [UsedVariables("ChangeCounterEb")]
        [UsedFunctions("")]
        public override bool CheckAutomaticUploadRequired(DtmContext context, InstanceVariables variables, XmlElement dyndata)
        {
            // Kurvenaufnahmeänderung erkennen
             if (dyndata != null && dyndata.GetAttribute("commError") == "0")
            {
                // A changed EB change counter triggers an automatic upload. The check needs three
                // things: the dynamic data came without a communication error (commError "0"), the
                // displayed counter has status "0", and its string differs from the stored
                // ChangeCounterEb. Missing nodes or variables give false.
                XmlElement viewData = dyndata.SelectSingleNode("SB_001/CHANGECOUNTER_EB") as XmlElement;
                InstanceVariable ddsData = variables.GetVariable("ChangeCounterEb");
                if (viewData != null && ddsData != null
                    && viewData.GetAttribute("valueStr") != ddsData.ValueStr
                    && viewData.GetAttribute("status") == "0")
                    return true;
            }

            return false;
        }

        //Ausgelagrt von Created Anno 2010-07-05
        [DtmFunctionAttribute("Auswahlliste für die Energieoptionen")]
        [UsedVariables("")]
        [UsedFunctions("PowerSavingModeAvailable")]
        public virtual SelectionList EnergieschemaList(DtmMethodArgument arg)
        {
            SelectionList itemList = new SelectionList();
            itemList.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("editor2_sId_442")));   // Standby[00]
            // The power-saving entry "1" is offered only when no MB blocks it, so the list may
            // contain only "0".
            if (this.PowerSavingModeAvailable(arg))
                itemList.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("editor1_sId_292")));   // Energiesparend[01]
            return itemList;
        }
        [UsedVariables("")]
        [DtmFunctionAttribute("Auswahlliste für Roaming aktiv/nicht aktiv")]
        [UsedFunctions("")]
        [DDExportableList]
        public virtual SelectionList NetRoamingList(DtmMethodArgument arg)
        {
            SelectionList itemList = new SelectionList();
            itemList.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2245"))); //Nein/No
            itemList.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6312"))); //Ja/Yes
            return itemList;
        }
        [DtmFunctionAttribute("Auswahlliste für Verbindungsart GSM/GPRS")]
        [UsedVariables("")]
        [UsedFunctions("")]
        [DDExportableList]
        public virtual SelectionList NetConnectionList(DtmMethodArgument arg)
        {
            SelectionList itemList = new SelectionList();
            itemList.Items.Add(new SelctionListItem("0", "GSM")); 
            itemList.Items.Add(new SelctionListItem("1", "GPRS")); 
            return itemList;
        }
        /// <summary>
        /// Vorlaufzeit Sensor nur sichtbar im Energiesparmodus
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsZalvarenService")]
        [DDExportableList]
        [UsedVariables("PmContinous")]
        [DtmFunctionAttribute("Vorlaufzeit Sensor nur sichtbar im Energiesparmodus")]
        public bool SensorLeadTimeVisible(DtmMethodArgument arg)
        {
            bool visible = false;
            DtmMethodsBase emf = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

            // Visible only when both hold: the service check passes and PmContinous equals 1.
            if (emf.IsZalvarenService(arg) && arg.Variables.GetVariable("PmContinous").ValueInt == 1)
                visible = true;

            return visible;
        }


    }
}
