/*
 * Builds the selection lists that a configuration dialog offers for a device. Each public method
 * reads the device type id from arg.Context and instance variables from arg.Variables, looked up
 * by name, block kind ("FB" or "EB") and block number. It then picks a fixed set of item values
 * and pairs each one with a dictionary text or a unit name. FbUnitList hands most unit-code
 * choices to FbUnitListPhys, and that helper and SensorCharacteristicsUnitList pass their code
 * arrays through CheckSiLimited before turning codes into items. None of these methods writes a
 * field, and every call returns a newly built SelectionList.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class MetScanPrMethods : DtmMethodsBase
    {
        /// <summary>
        /// Liste erhält Anzeigemöglichkeiten des Displays abhängig vom Gerätetyp
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        #region DisplayView
        [DtmFunction("")]
        [UsedVariables("")]
        public virtual SelectionList DisplayView(DtmMethodArgument arg)
        {
            // Items are appended in display order. A device type id that matches no case returns
            // this list empty, not null.
            SelectionList list = new SelectionList();

            // The device type id is compared as a string, so it must equal a case label character
            // for character.
            string devType = arg.Context.DeviceTypeId;
            string meas_string = devType;

            // The numeric item values are what the caller receives as the selection. The same
            // value can carry different texts per device type: 10001 is paired with key
            // "devB_sId_194" for 160624 but with key "7142" and argument "1" for 160625.
            switch (meas_string)
            {
                case "160624":          // Level Scanprofi
                    list.Items.Add(new SelctionListItem(10001, arg.Dictionary.Text("devB_sId_194"))); //Pegelwert
                    list.Items.Add(new SelctionListItem(10005, arg.Dictionary.Text("devB_sId_195"))); // #Distanz
                    break;

                // Both ids share one list. It starts with the same two items as 160624 and then
                // gets up to two conditional items, in this order.
                case "160391":          // PMC-11..
                case "161391":          // PMC-21..
                    list.Items.Add(new SelctionListItem(10001, arg.Dictionary.Text("devB_sId_194"))); //Pegelwert
                    list.Items.Add(new SelctionListItem(10005, arg.Dictionary.Text("devB_sId_195"))); // #Distanz

                    // Item 10015 is added only when block 1's FbType equals the Flow application
                    // and block 1's FbTotalizerEnabled is 1. Both reads use block 1, whatever
                    // arg.BlockNo is.
                    if (arg.Variables.GetVariable("FbType", "FB", 1).ValueInt == (int)BlockDefFB.FbApplications.Flow &&
                        arg.Variables.GetVariable("FbTotalizerEnabled", "FB", 1).ValueInt == 1) // Durchfluss und Messwert-Summenzaehler---> SummenDurchfluss anzeigen, sonst weglassen
                        list.Items.Add(new SelctionListItem(10015, arg.Dictionary.Text("devB_sId_121"))); //SumDurchfluss

                    // The choice for item 10016 rests entirely on DisplayGraphPunpControlVisible.
                    // A false result leaves the list at two or three items.
                    if (DisplayGraphPunpControlVisible(arg)) // Balkencharakteristik ist vorhanden und eine Pumpenansteuerung ist konfiguriert
                        list.Items.Add(new SelctionListItem(10016, arg.Dictionary.Text("devA_sId_120309_162755"))); //Grafik mit Pumpensteuerung
                    break;

                case "160625":          // VEGAMIP(1)
                    // For 160625 several texts come from key "7142" with a second argument ("1",
                    // "2", "3") passed to Text. This lets one key serve the three numbered items
                    // 10001 to 10003.
                    list.Items.Add(new SelctionListItem(10004, arg.Dictionary.Text("6207"))); //Diagnose
                    list.Items.Add(new SelctionListItem(10001, arg.Dictionary.Text("7142", "1"))); //Messwert1
                    list.Items.Add(new SelctionListItem(10002, arg.Dictionary.Text("7142", "2"))); //Messwert2
                    list.Items.Add(new SelctionListItem(10003, arg.Dictionary.Text("7142", "3"))); //Messwert3
                    list.Items.Add(new SelctionListItem(10007, arg.Dictionary.Text("sId_45"))); //Bargraph                  
                    break;

                case "160693":          // VEGAMIP(4)
                    // The five range arguments "1...3" to "13...15" cover 1 through 15 in steps of
                    // three, with item values 10010 to 10014 in matching order.
                    list.Items.Add(new SelctionListItem(10010, arg.Dictionary.Text("7142", "1...3"))); //MW x ... y
                    list.Items.Add(new SelctionListItem(10011, arg.Dictionary.Text("7142", "4...6"))); //MW x ... y
                    list.Items.Add(new SelctionListItem(10012, arg.Dictionary.Text("7142", "7...9"))); //MW x ... y
                    list.Items.Add(new SelctionListItem(10013, arg.Dictionary.Text("7142", "10...12"))); //MW x ... y
                    list.Items.Add(new SelctionListItem(10014, arg.Dictionary.Text("7142", "13...15"))); //MW x ... y
                    break;

                case "160662":          // VEGAVIB 61-66
                    list.Items.Add(new SelctionListItem(10001, arg.Dictionary.Text("7142", "1")));          //Messwert1
                    list.Items.Add(new SelctionListItem(10002, arg.Dictionary.Text("7142", "2")));    //Messwert2
                    list.Items.Add(new SelctionListItem(10003, arg.Dictionary.Text("7142", "3")));    //Messwert3
                    // Here value 10004 is paired with the range "1...3", while for 160625 the same
                    // value is paired with key "6207". Value 10020 appears only in this branch.
                    list.Items.Add(new SelctionListItem(10004, arg.Dictionary.Text("7142", "1...3")));   //Mehrfachanzeige
                    list.Items.Add(new SelctionListItem(10020, arg.Dictionary.Text("7142", "4...6")));   //MW x ... y
                    break;

                // These four ids are named only to fall through into default, so they get the same
                // empty list as an unknown id.
                case "170610":          // VEGABAR 61.291
                case "170611":          // VEGABAR 62.292
                case "170620":          // VEGABAR 63
                case "170621":          // VEGADIF 63
                default:
                    break;
            }

            // The caller receives between zero and seven items, depending on device type and, for
            // 160391/161391, on the FB variables and pump check.
            return list;
        }




        /// <summary>
        /// Einheiten-Liste Funktion ermittelt mögliche Einheiten logisch abhängig vom Funktionsblock
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        #endregion

        #region FbUnitList (Messfunktionsblock)
        [UsedVariables("FbSensorType,FbType")]
        [DtmFunction("")]
        public SelectionList FbUnitList(DtmMethodArgument arg)
        {
            // Item values are unit codes converted to strings, and item texts are unit names from
            // UnitList.
            SelectionList list = new SelectionList();

            // {251} is the fallback when no branch assigns a list. For example, a Difference block
            // whose FbValueSel is 4 matches no inner case and returns one item for code 251.
            int[] physValueList = { 251 };

            // FbType is read as a string and parsed with int.Parse, which throws FormatException
            // when the text is not an integer. The cast to FbApplications does not check that the
            // number is a defined member, so any number other than Difference takes the default
            // branch.
            BlockDefFB.FbApplications fbType = (BlockDefFB.FbApplications)int.Parse(arg.Variables.GetVariable("FbType", "FB", arg.BlockNo).ValueStr);

            switch (fbType)
            {
                case BlockDefFB.FbApplications.Difference:
                    // The Difference branch chooses its codes from FbValueSel of block
                    // arg.BlockNo. FbValueSel values with no case keep the {251} fallback.
                    switch (arg.Variables.GetVariable("FbValueSel", "FB", arg.BlockNo).ValueInt)
                    {
                        //1. Physikalischer Messwert
                        case 0:
                            // When ApplicationSel is 2, the helper gets application number 2
                            // instead of block 1's FbType. In both calls the sensor type comes
                            // from block 1, not from arg.BlockNo.
                            if (arg.Variables.GetVariable("ApplicationSel").ValueInt == 2)
                                physValueList = FbUnitListPhys(arg, 2, arg.Variables.GetVariable("FbSensorType", "FB", 1).ValueInt);
                            else
                                physValueList = FbUnitListPhys(arg, arg.Variables.GetVariable("FbType", "FB", 1).ValueInt, arg.Variables.GetVariable("FbSensorType", "FB", 1).ValueInt);
                            break;

                        //2. Messwert in %
                        case 1:
                            // Cases 1, 2, 3 and 5 assign arrays directly. CheckSiLimited is never
                            // applied to them, because it runs only inside FbUnitListPhys.
                            physValueList = new int[] { 57 };
                            break;

                        //3. linearisierter Messwert in %
                        case 2:
                            physValueList = new int[] { 106 };
                            break;

                        //4. beide Sensoren: gleich skalierte Sensorwerte
                        case 3:
                            // The single item is whatever unit code block 1's FbScalingUnitSel
                            // currently holds, so this list mirrors a choice stored elsewhere.
                            physValueList = new int[] { arg.Variables.GetVariable("FbScalingUnitSel", "FB", 1).ValueInt };
                            break;

                        //5. Temperatur
                        case 5:
                            // These are the same three codes, in the same order, that
                            // FbUnitListPhys returns for the Temperature application with any
                            // non-Current sensor.
                            physValueList = new int[] { 32, 33, 35 };
                            break;
                    }
                    break;

                // alle anderen Messfunktions-Bloecke
                default:
                    // This branch reads FbType and FbSensorType for arg.BlockNo, unlike the
                    // Difference branch, which reads block 1.
                    physValueList = FbUnitListPhys(arg, arg.Variables.GetVariable("FbType", "FB", arg.BlockNo).ValueInt, arg.Variables.GetVariable("FbSensorType", "FB", arg.BlockNo).ValueInt);
                    break;
            }


            // UnitList receives the device type id here, whereas SensorCharacteristicsUnitList
            // constructs it with NamedHCFathers.Device alone. ul.Unit turns each code into the
            // display text.
            UnitList ul = new UnitList(NamedHCFathers.Device, arg.Context.DeviceTypeId);
            // Array order becomes item order. Each code's ToString form is the item value the
            // caller gets back.
            for (int i = 0; i < physValueList.Length; i++)
                list.Items.Add(new SelctionListItem(physValueList[i].ToString(), ul.Unit(physValueList[i])));

            return list;
        }

        // einzelne FB-Anwendungen
        private int[] FbUnitListPhys(DtmMethodArgument arg, int fbType, int fbSensorType)
        {
            // {251} survives when the application or sensor type matches no case. For example,
            // Pressure with a Son sensor matches none of the inner labels. CheckSiLimited is still
            // applied to that fallback below.
            int[] physValueList = { 251 };

            // message blocks
            switch ((BlockDefFB.FbApplications)fbType)
            {
                // fill level
                case BlockDefFB.FbApplications.Level:
                // Level and Interface share one sensor-type switch and so give identical code
                // lists.
                case BlockDefFB.FbApplications.Interface:

                    switch ((BlockDefFB.SensorTypes)fbSensorType)
                    {
                        // sonic sensor
                        case BlockDefFB.SensorTypes.Son:
                        // pulsed radar sensor
                        case BlockDefFB.SensorTypes.Puls:
                        // flexible sensor
                        case BlockDefFB.SensorTypes.Flex:
                        case BlockDefFB.SensorTypes.InterfaceFlex:	// Flex-Interface
                            // Sonic, pulse and both flexible types get the two codes 45, 44 in
                            // that order. Undefined, Dif and HART get the same pair a few cases
                            // below.
                            physValueList = new int[] { 45, 44 };
                            break;

                        // level probe rigid
                        case BlockDefFB.SensorTypes.Bar:
                            // This is the ten-code Pressure list followed by 49, 48, 45, 44. A
                            // rigid probe under Level therefore offers every pressure code plus
                            // the level pair.
                            physValueList = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 2, 49, 48, 45, 44 };
                            break;

                        // hydrostatic level sensor
                        case BlockDefFB.SensorTypes.Cap:
                            // Cap gets the single code 153, the same result as under Flow.
                            physValueList = new int[] { 153 };
                            break;

                        // Undefined, Dif and HART are grouped with the flexible sensors here.
                        // Under Pressure they get the pressure list, and under Flow the 14-code
                        // list.
                        case BlockDefFB.SensorTypes.Undefined:
                        case BlockDefFB.SensorTypes.Dif:
                        case BlockDefFB.SensorTypes.HART:
                            physValueList = new int[] { 45, 44 };
                            break;

                        // 4...20 mA + Remote-Gerät
                        case BlockDefFB.SensorTypes.Current:
                            // A Current sensor yields the single code 39 in every application
                            // branch of this method, and under Temperature too.
                            physValueList = new int[] { 39 };
                            break;
                    }
                    break;

                // generic blockType
                case BlockDefFB.FbApplications.Generic:

                    switch ((BlockDefFB.SensorTypes)fbSensorType)
                    {
                        // In Generic, every listed sensor type except Current goes through the
                        // version check. Sensor numbers outside the enum keep {251}.
                        case BlockDefFB.SensorTypes.Undefined:
                        case BlockDefFB.SensorTypes.Bar:
                        case BlockDefFB.SensorTypes.Dif:
                        case BlockDefFB.SensorTypes.Son:
                        case BlockDefFB.SensorTypes.Puls:
                        case BlockDefFB.SensorTypes.Flex:
                        case BlockDefFB.SensorTypes.Cap:
                        case BlockDefFB.SensorTypes.HART:
                        case BlockDefFB.SensorTypes.InterfaceFlex:
                            // The methods object is looked up from arg.Context.FunctionNameSpace
                            // and cast with as. IsCompatibleVersion is then called on that object
                            // rather than on this instance.
                            MetScanPrMethods methods = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as MetScanPrMethods;
                            // With an "S"-compatible version the array gains 15 codes inserted
                            // after 130 (92 through 104 as listed) and 240, 241 after 251. That
                            // gives 68 codes instead of 51, with the shared codes in the same
                            // order.
                            if (methods.IsCompatibleVersion("S", arg.Variables))
                                physValueList = new int[] { 49, 48, 45, 47, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13, 41, 236, 43, 113, 40, 112, 61, 62, 63, 24, 17, 138, 28, 131, 19, 73, 74, 75, 80, 81, 82, 22, 16, 136, 26, 15, 130, 92, 96, 91, 95, 97, 94, 93, 98, 99, 101, 103, 102, 105, 106, 104, 39, 57, 251, 240, 241, 153, 32, 33, 35 };
                            else
                                physValueList = new int[] { 49, 48, 45, 47, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13, 41, 236, 43, 113, 40, 112, 61, 62, 63, 24, 17, 138, 28, 131, 19, 73, 74, 75, 80, 81, 82, 22, 16, 136, 26, 15, 130, 39, 57, 251, 153, 32, 33, 35 };
                            break;

                        // 4...20 mA + Remote-Gerät
                        case BlockDefFB.SensorTypes.Current:
                            physValueList = new int[] { 39 };
                            break;
                    }
                    break;

                // pressure
                case BlockDefFB.FbApplications.Pressure:

                    // Pressure accepts only Undefined, Bar, Dif, HART and Current. Son, Puls,
                    // Flex, Cap and InterfaceFlex keep the {251} fallback.
                    switch ((BlockDefFB.SensorTypes)fbSensorType)
                    {
                        // level probe rigid, gauge pressure, differential pressure & hart
                        case BlockDefFB.SensorTypes.Undefined:
                        case BlockDefFB.SensorTypes.Bar:
                        case BlockDefFB.SensorTypes.Dif:
                        case BlockDefFB.SensorTypes.HART:
                            // This ten-code list is reused in Flow for a rigid probe in a
                            // differential flow measurement.
                            physValueList = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
                            break;

                        //4-20 mA + Remote-Gerät
                        case BlockDefFB.SensorTypes.Current:
                            physValueList = new int[] { 39 };
                            break;
                    }
                    break;

                // flow
                case BlockDefFB.FbApplications.Flow:

                    // Flow treats sonic, pulse and both flexible types exactly as Level does,
                    // giving 45, 44.
                    switch ((BlockDefFB.SensorTypes)fbSensorType)
                    {
                        // sonic sensor, pulsed radar  sensor & flexible sensor
                        case BlockDefFB.SensorTypes.Son:
                        case BlockDefFB.SensorTypes.Puls:
                        case BlockDefFB.SensorTypes.Flex:
                        case BlockDefFB.SensorTypes.InterfaceFlex:
                            physValueList = new int[] { 45, 44 };
                            break;

                        // level probe rigid
                        case BlockDefFB.SensorTypes.Bar:
                            // CheckIfDifDurchfluss decides whether the level pair codes are
                            // included. When it returns true, the result is the ten pressure
                            // codes. Otherwise it is 49, 48, 45, 44 followed by those same ten.
                            bool differenzmessung = CheckIfDifDurchfluss(arg);

                            // bei Differenz-Durchflussmessung Füllstand-Einheiten entfernen
                            if (differenzmessung == true)
                                physValueList = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
                            else  // alle anderen Apllications enthalten den Füllstandwert
                                physValueList = new int[] { 49, 48, 45, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
                            break;

                        // hydrostatic level sensor
                        case BlockDefFB.SensorTypes.Cap:
                            // Cap stays at the single code 153 whatever the differential flow
                            // check would say, because that check runs only for Bar.
                            physValueList = new int[] { 153 };
                            break;

                        case BlockDefFB.SensorTypes.Undefined:
                        case BlockDefFB.SensorTypes.Dif:
                        case BlockDefFB.SensorTypes.HART:
                            // Undefined, Dif and HART always get the 14-code list that Bar gets
                            // when there is no differential flow.
                            physValueList = new int[] { 49, 48, 45, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
                            break;

                        //4-20 mA + Remote-Gerät
                        case BlockDefFB.SensorTypes.Current:
                            physValueList = new int[] { 39 };
                            break;
                    }
                    break;

                // temperature
                case BlockDefFB.FbApplications.Temperature:

                    // Under Temperature, any sensor type other than Current gets the default,
                    // including numbers outside the enum. This branch therefore never keeps {251}.
                    switch ((BlockDefFB.SensorTypes)fbSensorType)
                    {
                        // temperature
                        case BlockDefFB.SensorTypes.Current:
                            physValueList = new int[] { 39 };
                            break;

                        // temperature / probe
                        default:
                            physValueList = new int[] { 32, 33, 35 };
                            break;
                    }
                    break;
            }

            // Anpassung für SIL-qualifizierte Geräte
            physValueList = CheckSiLimited(physValueList, arg);

            // The array returned is whatever CheckSiLimited produced from the chosen codes, so
            // callers must not assume it equals one of the literal arrays above.
            return physValueList;
        }
        #endregion


        #region SensorCharacteristics 

        //Einheiten-Liste Funktion ermittelt mögliche Einheiten logisch abhängig vom Funktionsblock
        //!Hinweis diese Funktion wird aus dem Sensor-Characteristics-Monitor-BD aufgerufen!

        /// <summary>
        /// Funktion gibt Einheitenliste für Sensor-Charakteristik-Monitor zurück
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="application">0:Stuetzstelle 1:Bargraph 2:Durchfluss</param>
        /// <param name="openChannelType">Bei OpenChannel Char. anpassen</param>
        /// <returns></returns>
        #region FbUnitListPhysot11MonCharX (Einheiten-Liste für Messfunktionsblock)
        [DtmFunction("")]
        [UsedVariables("FbType,FbApplication,FbOpenChannelType")]
        public SelectionList SensorCharacteristicsUnitList(DtmMethodArgument arg, int application, int openChannelType)
        {
            // Item values are unit codes as strings, and texts are unit names, the same format as
            // in FbUnitList.
            SelectionList list = new SelectionList();
            // {251} remains for application values other than 0, 1 and 2. It also remains for
            // application 0 when FbType is not Level, Pressure or Generic.
            int[] physValueList = { 251 };

            // FbType is read with ValueInt here, while FbUnitList parses ValueStr, so a
            // non-numeric value does not raise an exception at this point.
            int fbType = arg.Variables.GetVariable("FbType", "FB", arg.BlockNo).ValueInt;

            switch (application)
            {
                case 0: // Stützstelle
                    {                    
                        switch ((BlockDefFB.FbApplications)fbType)
                        {
                            // Messfunktionsblock Füllstand
                            case BlockDefFB.FbApplications.Level:
                                // The Level list is five level-type codes, then twelve codes
                                // including 3 and 13, then 39. It is 18 codes with no dependence
                                // on the sensor type.
                                physValueList = new int[] { 49, 48, 45, 47, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13, 39 };
                                break;

                            // Messfunktionsblock Druck
                            case BlockDefFB.FbApplications.Pressure:
                                // The Pressure list is the Level list without its first five
                                // codes, leaving 13.
                                physValueList = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13, 39 };
                                break;

                            // Messfunktionsblock Generic mit allen Einheiten	
                            case BlockDefFB.FbApplications.Generic:
                                // This equals the non-"S" Generic list of FbUnitListPhys with 106
                                // inserted after 39. No version check is made here, so codes 240
                                // and 241 never appear.
                                physValueList = new int[] { 49, 48, 45, 47, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13, 41, 236, 43, 113, 40, 112, 61, 62, 63, 24, 17, 138, 28, 131, 19, 73, 74, 75, 80, 81, 82, 22, 16, 136, 26, 15, 130, 39, 106, 57, 251, 153, 32, 33, 35 };
                                break;
                        }
                        break;
                    }
                    

                case 1: // Bargraph
                    {
                        // An openChannelType of 9 cuts the bargraph list to 45, 44. Any other
                        // value, for example 5, gives the five codes 49, 48, 45, 47, 44.
                        if (openChannelType == 9)//bei OpenChannel Char. anpassen
                            physValueList = new int[] { 45, 44 };
                        else
                            physValueList = new int[] { 49, 48, 45, 47, 44 };
                        break;
                    }

                case 2: // Flow
                    {
                        // The flow list always has these 16 codes and depends neither on FbType
                        // nor on openChannelType.
                        physValueList = new int[] { 49, 48, 45, 47, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 2, 13 };
                        break;
                    } 

                default:
                    break;
            }

            // Adjust unit list for SIL certified devices
            physValueList = CheckSiLimited(physValueList, arg);

            // UnitList is constructed without the device type id, unlike in FbUnitList, before the
            // codes are mapped to names.
            UnitList ul = new UnitList(NamedHCFathers.Device);
            for (int i = 0; i < physValueList.Length; i++)
                list.Items.Add(new SelctionListItem(physValueList[i].ToString(), ul.Unit(physValueList[i])));

            // The list length equals the length of the array CheckSiLimited returned.
            return list;
        }
        #endregion
        #endregion



        #region FuncBlockOldValuesMonitor 
        /// <summary>
        /// Liste erhält FB-Typen als Inhalt für das FB-Damonia-Monitor-BD
        /// </summary> 
        /// <param name="arg"></param>
        /// <returns></returns>

        #region FbTypeList (FB-Typ-Liste)

        //!Hinweis, diese Funktion wird für das dynamische Funcion-Treiber DAMONIA-Blockdefinitonsfile "RtcFuncBlockOldValuesMonitorMethoden.cs" genutzt!
        [UsedVariables("FbSourceBlock,EbValueSel")]
        [DtmFunction("")]
        public SelectionList FbTypeList(DtmMethodArgument arg)
        {
            // Item values are the string forms of small type numbers ("0" to "8"), each paired
            // with a dictionary text.
            SelectionList list = new SelectionList();

            // The FB's FbSourceBlock names an EB block, and that block's EbValueSel is read next.
            // Both values go through int.Parse, which throws FormatException on non-integer text.
            int fbSourceBlock = int.Parse(arg.Variables.GetVariable("FbSourceBlock", "FB", arg.BlockNo).ValueStr);
            int ebValueSel = int.Parse(arg.Variables.GetVariable("EbValueSel", "EB", fbSourceBlock).ValueStr);

            // EbValueSel values with no case, including numbers outside the enum, return an empty
            // list.
            switch ((BlockDefEB.SensorValues)ebValueSel)
            {
                case BlockDefEB.SensorValues.Phys:
                case BlockDefEB.SensorValues.DistLevelFlex67:
                    {
                        // The sensor type is parsed from this FB's FbSensorType. Unlisted types
                        // take the default and give the single "0" item.
                        switch ((BlockDefFB.SensorTypes)int.Parse(arg.Variables.GetVariable("FbSensorType", "FB", arg.BlockNo).ValueStr))
                        {
                            case BlockDefFB.SensorTypes.Son:    // sonic sensor
                            case BlockDefFB.SensorTypes.Puls:   // pulsed radar sensor
                            case BlockDefFB.SensorTypes.Flex:
                                // For sonic, pulse and flexible sensors, item "2" is always
                                // present, and item "8" is added only when FlowMeasurementAllowed
                                // returns true.
                                list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4331"))); //Summenzähler Füllstand
                                if (FlowMeasurementAllowed(arg))
                                    list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("57"))); //Durchfluss
                                break;

                            case BlockDefFB.SensorTypes.InterfaceFlex: //Flex-Interface
                                list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4331"))); //Summenzähler Füllstand
                                // The flexible interface sensor relies on
                                // InterfaceMeasurementAllowed for item "5" and never offers the
                                // flow item "8".
                                if (InterfaceMeasurementAllowed(arg))
                                    list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("3517"))); //Summenzähler Messfunktion
                                break;

                            case BlockDefFB.SensorTypes.Bar: // level probe rigid
                                // ApplicationSel values 2 and 3 both give only item "3". Any other
                                // value gives "2" and "3", plus "8" when flow is allowed.
                                if (arg.Variables.GetVariable("ApplicationSel").ValueInt == 2)
                                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("2913"))); //Summenzähler Differenz
                                else if (arg.Variables.GetVariable("ApplicationSel").ValueInt == 3)
                                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("2913"))); //Summenzähler Differenz
                                else
                                {
                                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4331")));     //Summenzähler Füllstand
                                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("2913"))); //Summenzähler Differenz
                                    
                                    if (FlowMeasurementAllowed(arg))
                                        list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("57")));      //Durchfluss
                                }
                                break;

                            case BlockDefFB.SensorTypes.Cap: // hydrostatic level sensor
                                list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4331"))); //Summenzähler Füllstand
                                if (FlowMeasurementAllowed(arg))
                                    list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("57")));
                                break;

                            case BlockDefFB.SensorTypes.Current: // 4...20 mA + Remote-Gerät
                                    // The Current branch starts with item "1" only when the global
                                    // ApprovalWhg string is exactly "0". For example, ApprovalWhg
                                    // "1" with flow allowed gives items "2", "3", "8".
                                    if (arg.Variables.GetVariable("ApprovalWhg").ValueStr == "0")
                                        list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6072")));            //Elektroniktemperatur

                                list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4331")));     //Summenzähler Füllstand
                                list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("2913")));   // Summenzähler Differenz

                                if (FlowMeasurementAllowed(arg))
                                    list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("57")));        // Durchfluss

                                break;

                            default:
                                // This default belongs to the sensor-type switch. It applies only
                                // when EbValueSel is Phys or DistLevelFlex67.
                                list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("4709")));    //none
                                break;
                        }
                        break;
                    }

                // All four channel selections return the single item "1". That is the same value
                // and text the Current branch adds conditionally.
                case BlockDefEB.SensorValues.Primary:
                case BlockDefEB.SensorValues.Secondary:
                case BlockDefEB.SensorValues.Third:
                case BlockDefEB.SensorValues.Forth:
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6072")));    //Elektroniktemperatur
                    break;

                case BlockDefEB.SensorValues.Temp: // Temperatur                   
                    // Temp gives the single item "6" with text key "19", the key
                    // SkalierungMessgroesse uses for its item "7".
                    list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("19")));
                    break;
            }

            return list;
        }
        #endregion
        #endregion



        #region FuncBlockValuesMonitor1+2 
        /// <summary>
        /// Liste erhält FB-Typen als Inhalt für das FB-Damonia-Monitor-BD
        /// </summary> 
        /// <param name="arg"></param>
        /// <returns></returns>
        #region FbOpenChannelTypeList (Wahl der Offenen Gerätetyp-Liste) im Messfunktionsblock

        //Hinweis diese Funktion wird für das dynamische Funcion-Treiber DAMONIA-Blockdefinitonsfile "RtcFbValuesMonitorMethods.cs" genutzt!
        [DtmFunction("")]
        [UsedVariables("")]
        public SelectionList FbOpenChannelTypeList(DtmMethodArgument arg)
        {
            // Items always come in the order "6", "5", optional "3", "8", optional "9" and "10",
            // then the numbered entries from "128".
            SelectionList list = new SelectionList();

            list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("11062")));    //Parschall-Flume
            list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("11072")));                //Exponent

            // ColumnFBRow
            InstanceVariable vp = arg.Variables.GetVariable("FbType", "FB", arg.BlockNo);
            // GetVariable returns null when block arg.BlockNo has no FbType variable. In that case
            // item "3" is skipped, and so are items "9" and "10" below.
            if (vp != null)
                list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("devA_sId_48"))); //Rechteck-ohne Flutung

            list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("3014"))); //3014 = Quadrat

            // FbU nur für das FB-BD (bei EB-BD ist keine Variable gesetzt)
            vp = arg.Variables.GetVariable("FbType", "FB", arg.BlockNo);
            // The FbType lookup is done again for the second check. Inside it, the sensor type
            // comes from FB block 1, not from arg.BlockNo.
            if (vp != null)
            {
                int sensor = arg.Variables.GetVariable("FbSensorType", "FB", 1).ValueInt;
                // Items "9" and "10" are offered for every sensor type except Cap, including
                // Undefined and Current.
                if (sensor != (int)BlockDefFB.SensorTypes.Cap)
                {
                    list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("devA_sId_771")));    //Dreieckige 39 Grad v thin
                    list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("devA_sId_772")));    //Dreieckige 39 Grad v sharp
                }
            }

            //für die unterschiedlichen Schwellen des Charakteristiktyp = 128+ x zu erstellen!
            for (int i = 0; i < arg.Variables.GetVariable("MaxLtCount").ValueInt; i++)
            {
                // The loop adds MaxLtCount entries with values counting up from 128. For example,
                // a count of 3 gives "128", "129", "130" with key "6007" and arguments "1", "2",
                // "3". A count of zero or less adds nothing.
                string iString = (128 + i).ToString();
                list.Items.Add(new SelctionListItem(iString, arg.Dictionary.Text("6007", ((i + 1).ToString()))));
            }
            // Without an FbType variable and with MaxLtCount 0, the result is the three fixed
            // items "6", "5", "8".
            return list;
        }
        #endregion
              #endregion



        #region EB BarGraphSensorEditor 
        /// <summary>
        /// Liste erhält AW-Auswahlmöglichkeiten
        /// dynamisches Funcion-Treiber, DAMONIA-Blockdefinitonsfile "EbBarGraphSensorEditorMethods.cs"
        /// </summary> 
        /// <param name="arg"></param>
        /// <returns></returns>
        #region ValueList (EB en Balkensensor) 
        [DtmFunction("Liste der möglichen Sensormessgrößen eines EBs zur Messstelle definiert durch arg.BlockNo(=FB-Nr!)")]
        [UsedVariables("FbSourceBlock,EbSensorTypeSel,ApplicationSel,ApprovalWhg")]
        public SelectionList EbValueList(DtmMethodArgument arg)
        {
            // arg.BlockNo is an FB number here. The EB that is examined is found through that FB's
            // FbSourceBlock.
            SelectionList list = new SelectionList();

            // FbSourceBlock and then the EB's EbSensorTypeSel are both parsed with int.Parse, so
            // non-integer text throws before any item is added.
            int BarSensorNumber = int.Parse(arg.Variables.GetVariable("FbSourceBlock", "FB", arg.BlockNo).ValueStr);
            int sensorType = int.Parse(arg.Variables.GetVariable("EbSensorTypeSel", "EB", BarSensorNumber).ValueStr);

            // Sensor types with no case leave the list empty. Undefined is listed explicitly and
            // gives the single item "-1".
            switch ((BlockDefFB.SensorTypes)sensorType)
            {
                case BlockDefFB.SensorTypes.Son: // sonic sensor
                case BlockDefFB.SensorTypes.Puls: // pulsed radar sensor
                case BlockDefFB.SensorTypes.Flex:
                    // Items "11" to "14" close every branch except Current and Undefined. Item "0"
                    // takes a different text per sensor type: "8" here, "130", "10144", "176" or
                    // "7059" elsewhere.
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("8"))); //keine

                    list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("6112")));     //Abstand-Pegel
                    list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("6113"))); //Abstand-Abgl.wert
                    list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("6114")));        //Abs. Abstand
                    list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("6115")));  //Power Capacity
                    break;

                case BlockDefFB.SensorTypes.InterfaceFlex:
                    // The approval check reads FbApprovalWhg of FB arg.BlockNo, not the global
                    // ApprovalWhg used in FbTypeList. Any value other than "0" leaves this list
                    // starting at "9".
                    if (arg.Variables.GetVariable("FbApprovalWhg", "FB", arg.BlockNo).ValueStr == "0")
                        list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("130"))); //Abstand-Grenze

                    list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("devA_sId_825"))); //Abstand-Pegel-Flex67         
                    list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("6112")));        //Abstand-Pegel
                    list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("6113"))); //Abstand-Abgl.wert
                    list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("6114")));        //Abs. Abstand 
                    list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("6115")));  //Power Capacity
                    break;

                case BlockDefFB.SensorTypes.Bar: // level probe rigid
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("10144"))); //Drückgeräte-Druck

                    // Item "5" needs both FbApprovalWhg equal to "0" and ApplicationSel other than
                    // 2. For example, approval "0" with ApplicationSel 2 still omits it.
                    if (arg.Variables.GetVariable("FbApprovalWhg", "FB", arg.BlockNo).ValueStr == "0" && arg.Variables.GetVariable("ApplicationSel").ValueInt != 2)
                        list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("19")));  //Temperatur

                    list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("6112")));       //Abstand-Pegel
                    list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("6113"))); //Abstand-Abgl.wert
                    list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("6114")));       //Abs. Abstand
                    list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("6115")));  //Power Capacity
                    break;

                case BlockDefFB.SensorTypes.Cap: // hydrostatic level sensor
                    // Force Fixed Values 
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("176")));  //Füllstand-Grenze
                    list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("6112"))); //Abstand-Pegel
                    list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("6113"))); //Abstand-Abgl.wert
                    list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("6114"))); //Abs. Abstand
                    list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("6115"))); //Power Capacity
                    break;

                // Dif and HART give the Cap list without its "0" item, so their list is just "11"
                // to "14".
                case BlockDefFB.SensorTypes.Dif:
                case BlockDefFB.SensorTypes.HART:
                    // Force Fixed Values 
                    list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("6112")));     //Abstand-Pegel
                    list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("6113"))); //Abstand-Abgl.wert
                    list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("6114")));        //Abs. Abstand
                    list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("6115")));  //Power Capacity
                    break;

                case BlockDefFB.SensorTypes.Current: //4...20 mA/HART
                    // A Current sensor gets a single "0" item and none of the "11" to "14" items.
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("7059"))); // 4...20 mA/HART
                    break;

                case BlockDefFB.SensorTypes.Undefined:
                    // "-1" is the only negative item value in this method and appears only for
                    // Undefined.
                    list.Items.Add(new SelctionListItem("-1", arg.Dictionary.Text("6071"))); //kein Sensor
                    break;
            }
            
            return list;
        }
        #endregion
        #endregion


        #region MVP 
        /// <summary>
        /// dynamisches Funcion-Treiber, DAMONIA-Blockdefinitonsfile "MvpMethods.cs"
        /// </summary> 
        /// <param name="arg"></param>


        #region Linearisierung (Charakteristikliste extra für MVP)
        ///<summary>
        ///Diese Funktion liefert all Einträge für eine ab- oder aufgerollte ComboBox... (SelctionListItem)
        ///bezogen auf das Thema --> 'Charakteristiktyp'
        ///</summary>
        ///<param name="arg">Dient zur Übergabe interner Variablen, läuft unter bekannt der DAMONIA-Variablen BD-Struktur</param>
        [DtmFunction("")]
        public override SelectionList Linearisierung(DtmMethodArgument arg)
        {
            // The list is rebuilt on every call, and CheckIfDifDurchfluss chooses between a short
            // and a long variant.
            SelectionList list = new SelectionList();

            // When CheckIfDifDurchfluss returns true, only the linear "0", the optional "3" and
            // the numbered "128"+ entries are offered. Otherwise "1", "2", "6", "5" and "8" are
            // offered as well.
            if (CheckIfDifDurchfluss(arg))
            {
                list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3003"))); //lineare

                // ColumnFBRow
                InstanceVariable vp = arg.Variables.GetVariable("FbType", "FB", arg.BlockNo);
                // This is the same null check on FbType as in FbOpenChannelTypeList: item "3"
                // appears only when the block has that variable.
                if (vp != null)
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("devA_sId_48"))); //Rechteck-ohne Flutung

                // This loop works like the one in FbOpenChannelTypeList. For example, MaxLtCount 2
                // appends "128" and "129".
                for (int i = 0; i < arg.Variables.GetVariable("MaxLtCount").ValueInt; i++)
                {
                    string j = (128 + i).ToString();
                    list.Items.Add(new SelctionListItem(j, arg.Dictionary.Text("6007", ((i + 1).ToString()))));
                }
            }
            else
            {
                // The long variant's order is "0", "1", "2", "6", "5", optional "3", "8", then the
                // numbered entries. It never contains the "9" and "10" items of
                // FbOpenChannelTypeList.
                list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3003"))); //lineare
                list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("3004"))); //tabellarische
                list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("1039")));

                list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("11062"))); //Parschall-Flume
                list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("11072"))); //Exponent

                // ColumnFBRow
                InstanceVariable vp = arg.Variables.GetVariable("FbType", "FB", arg.BlockNo);
                if (vp != null)
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("devA_sId_48"))); //Rechteck-ohne Flutung

                list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("3014"))); // Quadrat

                for (int i = 0; i < arg.Variables.GetVariable("MaxLtCount").ValueInt; i++)
                {
                    string j = (128 + i).ToString();
                    list.Items.Add(new SelctionListItem(j, arg.Dictionary.Text("6007", ((i + 1).ToString()))));
                }
            }
            // Both variants end with the same MaxLtCount numbered entries, so "128" and above have
            // the same meaning in either.
            return list;
        }
        #endregion


        #region FbDifferenceSelection (Messfunktionsblock)
        [DtmFunction("Eingangszuordnung Differenzmessung")]
        public SelectionList FbDifferenceSelection(DtmMethodArgument arg)
        {
            // Item "1" is offered unless ApplicationSel is 2 or 3, while item "2" is always
            // offered, so the list is never empty. For example, ApplicationSel 3 leaves only "2".
            SelectionList list = new SelectionList();
            if (arg.Variables.GetVariable("ApplicationSel").ValueInt != 2 && arg.Variables.GetVariable("ApplicationSel").ValueInt != 3)
                list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6073")));
            // Because "2" is appended last, it is also the last item when "1" is present.
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("6095")));

            return list;
        }
        #endregion


        #region FbValueSelList (Messfunktionsblock)
        [DtmFunction("Messwertauswahl Differenzmessung")]
        public SelectionList FbValueSelList(DtmMethodArgument arg)
        {
            // Items here use integer values and, for the first two, literal texts instead of
            // dictionary keys.
            SelectionList list = new SelectionList();

            // Every device type other than 160625 gets an empty list at once, before any variable
            // is read.
            if (arg.Context.DeviceTypeId != "160625") // MIP!
                return list;

            // Items 1 and 2 are always first. Optional items 0, 3 and 5 follow in that order, so
            // value 0 never comes first.
            list.Items.Add(new SelctionListItem(1, "%"));                 // 1. prozentuale Differenz               
            list.Items.Add(new SelctionListItem(2, "lin%"));   // 2. Prozentuale Differenz des linearisierten Messbereichs
            
            // 3. evtl. gleich skalierte Sensorwerte
            if ((arg.Variables.GetVariable("EbValueSel", "EB", 1).ValueInt == (int)BlockDefEB.SensorValues.Phys ||
                 arg.Variables.GetVariable("EbValueSel", "EB", 1).ValueInt == (int)BlockDefEB.SensorValues.DistLevelFlex67) &&
                (arg.Variables.GetVariable("EbValueSel", "EB", 2).ValueInt == (int)BlockDefEB.SensorValues.Phys ||
                 arg.Variables.GetVariable("EbValueSel", "EB", 2).ValueInt == (int)BlockDefEB.SensorValues.DistLevelFlex67))
                {
                    // This point is reached only when EB 1 and EB 2 both have EbValueSel Phys or
                    // DistLevelFlex67. The two strings start with different values, so two sensors
                    // of unmapped types never compare equal.
                    string sensor_1 = "a";
                    // Sonic, pulse, flexible and interface types map to key "8", Bar to "10144"
                    // and Cap to "176". Except for the interface type, these match the "0" texts
                    // in EbValueList.
                    switch (arg.Variables.GetVariable("EbSensorTypeSel", "EB", 1).ValueInt)
                    {
                        case (int)BlockDefFB.SensorTypes.Flex: // Reedswitch
                        case (int)BlockDefFB.SensorTypes.Puls:
                        case (int)BlockDefFB.SensorTypes.Son:
                        case (int)BlockDefFB.SensorTypes.InterfaceFlex: //FLEX-Interface
                            sensor_1 = "8";
                            break;

                        case (int)BlockDefFB.SensorTypes.Bar: // Level probe rigid
                            sensor_1 = "10144";
                            break;

                        case (int)BlockDefFB.SensorTypes.Cap:
                            sensor_1 = "176";
                            break;

                        default:
                            break;
                    }

                    // The second EB's sensor type goes through the same mapping, with its own
                    // starting value.
                    string sensor_2 = "b";
                    switch (arg.Variables.GetVariable("EbSensorTypeSel", "EB", 2).ValueInt)
                    {
                        case (int)BlockDefFB.SensorTypes.Puls:
                        case (int)BlockDefFB.SensorTypes.Son:
                        case (int)BlockDefFB.SensorTypes.Flex: // Reedswitch
                        case (int)BlockDefFB.SensorTypes.InterfaceFlex:
                            sensor_2 = "8";
                            break;

                        case (int)BlockDefFB.SensorTypes.Bar: // Level probe rigid
                            sensor_2 = "10144";
                            break;

                        case (int)BlockDefFB.SensorTypes.Cap:
                            sensor_2 = "176";
                            break;
                        default:
                            break;
                    }

                    // Item 0 needs both EBs to map to the same key. For example, Puls and Flex
                    // both give "8" and add it, while Bar and Cap give "10144" and "176" and add
                    // nothing. If the EbValueSel condition fails, the else branch adds item 0 with
                    // key "3804" only when both EB sensor types are Current.
                    if (sensor_1 == sensor_2)
                        list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text(sensor_1)));
                }
            //5. Temperaturdifferenz berechnen
            else if (arg.Variables.GetVariable("EbSensorTypeSel", "EB", 1).ValueInt == (int)BlockDefFB.SensorTypes.Current &&
                arg.Variables.GetVariable("EbSensorTypeSel", "EB", 2).ValueInt == (int)BlockDefFB.SensorTypes.Current)
                list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("3804"))); // Temperaturdifferenz

            // The FbScalingUnitSel values of FB blocks 1 and 2 are compared as integers, and equal
            // values add item 3, independent of the checks above.
            if (arg.Variables.GetVariable("FbScalingUnitSel", "FB", 1).ValueInt == arg.Variables.GetVariable("FbScalingUnitSel", "FB", 2).ValueInt)
                list.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("6037"))); // 3. gleiche Einheiten

            // Item 5 needs EbValueSel Temp on both EBs. That value fails the Phys/DistLevelFlex67
            // test above, so in that case only the Current check could have added item 0.
            if (arg.Variables.GetVariable("EbValueSel", "EB", 1).ValueInt == (int)BlockDefEB.SensorValues.Temp &&
                arg.Variables.GetVariable("EbValueSel", "EB", 2).ValueInt == (int)BlockDefEB.SensorValues.Temp)
                list.Items.Add(new SelctionListItem(5, arg.Dictionary.Text("19")));

            // The result ranges from two items to five, in the order 1, 2, 0, 3, 5.
            return list;
        }
        #endregion
        #endregion

        // Skalierung Messgroesse
        [UsedVariables("")]
        [DtmFunction("")]
        public override SelectionList SkalierungMessgroesse(DtmMethodArgument arg)
        {
            // Items "0" to "5" are always present, with optional "7" and "10" appended. The values
            // "6", "8" and "9" are never produced here.
            SelectionList list = new SelectionList();

            // Item "0" always comes first, ahead of the fixed entries "1" to "5".
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_130128_134710"))); //  'Skalierung über virtuellen Füllstand' 

            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("2611")));               // "%"
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("2610")));            // "hlin%"
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("78")));                   // "TABLE"
            list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("10144")));             // "Druck"
            list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("57")));                    // "Durchfluss"


            // IsCompatibleVersion is called on this instance with "N" and then "S" as separate
            // checks, so each optional item depends only on its own check.
            if (IsCompatibleVersion("N", arg.Variables))
               list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("19")));           // "Temperatur"            

           if (IsCompatibleVersion("S", arg.Variables))
                list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("2914")));             //"Standard"
            

            // At most two optional items can follow the six fixed ones, giving a list of six to
            // eight items.
            return list;
        }
    }
}
