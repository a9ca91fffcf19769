    /*
     * Builds the echo-curve section of a documentation page from device variables. It fills an
     * EchoShot with curve, echo and adjustment items, using a slot layout that differs between
     * platform P2 and P3 and between flex and other measuring types. It then widens the displayed
     * range to cover the curves it finds, sets sensor amplitude limits, units and labels on an
     * EchoCurveViewer, and renders a bitmap. The bitmap is stored in the shared images collection
     * under the name EchoCurve and referenced by an Image element, and the echo list becomes a
     * Table of Column elements under parentElement. Finally stoerEditieren is called with the same
     * arguments.
     */
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;
    using ZALVAREN.EddDtmSuite.Runtime.Text;

    namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
    {
        /// <summary>
        /// Dokumentationen, dienen zum zusammensetzen der Seiten.
        /// </summary>
    public partial class SpecialPages
            {
                /// <summary>
                /// Erzeugt die Seite echokurve_auslesen.htm
                /// und erstellt die benötigten Bilder.
                /// </summary>
                /// <param name="sPageName">Seitenname.</param>
                /// <param name="parentElement">Name der Parent Element im szml.</param>
                /// <param name="BlockNo">Blocknummer.</param>
                /// <returns>true, wenn der Block weiterhin geöffnet bleibt, ansonsten false.</returns>
                private int Echokurve(string sPageName, SXmlElement parentElement, int BlockNo)
                {
                    // The method exits early only when both EchoCurve and EchoData are empty. If
                    // just one of them holds data, it still builds the full page. The early path
                    // adds a single NoEchoCurve parameter and returns without calling
                    // stoerEditieren.
                    if ((VariablesAccess.GetValue("EchoCurve") == "") && (VariablesAccess.GetValue("EchoData") == ""))
                    {
                        AddParameter("NoEchoCurve", dictionary.Text("user1_sId_17"), " ", parentElement);
                        // This early exit returns the same value, 1, as the normal end of the
                        // method.
                        return 1;
                    }
                  
                    EchoSensorInfo sensorInfo;
                    EchoShot shot;
                    sensorInfo = new EchoSensorInfo();
                    // The sub device id is derived from the device type id. Its MeasType (flex,
                    // puls, fmcw) and DeviceTypeNo choose which slots are filled, which scan rate
                    // is used, which labels are set and which table columns are built.
                    ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);

                    //Bei Flex nur von V2-Files hier auslesen, P3 wird unten getrennt behandelt. Echofileversion immer auf Aktuelle setzen.
                    sensorInfo.DeviceTypeNo = context.DeviceTypeId;
                    // The P3 file version is the default; the P2 branch overrides it. For a
                    // platform value other than P2 or P3, the shot stays as constructed with no
                    // items filled, yet rendering and the image parameter still run.
                    sensorInfo.Version = EchoFileBase.CurrentFileVersionP3;

                    // Items are assigned by fixed slot index, and each slot gets an EchoShotItem
                    // of the matching kind. The later GetItemData calls read these slots back by
                    // the same indices or enum values, so index and kind must stay paired.
                    shot = new ZALVAREN.EddDtmSuite.Runtime.EchoShot();
                    if (context.Plattform == "P2")
                    {
                        sensorInfo.Version = EchoFileBase.CurrentFileVersionP2;
                        // P2 stores each curve and echo list as the raw variable string;
                        // EchoShotItem is given the string and GetItemData later returns the typed
                        // object for the slot.
                        shot.Items[3] = new EchoShotItem(EchoShot.EchoShotItems.Stoerechokurve, VariablesAccess.GetValue("FalseSignalSuppression"));     
                        shot.Items[0] = new EchoShotItem(EchoShot.EchoShotItems.Echokurve, VariablesAccess.GetValue("EchoCurve")); 
                        shot.Items[1] = new EchoShotItem(EchoShot.EchoShotItems.Echos, VariablesAccess.GetValue("EchoData"));         
                        shot.Items[4] = new EchoShotItem(EchoShot.EchoShotItems.Stoerechos, VariablesAccess.GetValue("FalseSignal"));   
                        shot.Items[8] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, VariablesAccess.GetValue("EchoCurveRangeLimitEnd")); 
                        // The raw-value slot 2 and the log slot 12 are filled differently. Flex
                        // puts the linear raw curve into slot 2 and the other raw curve into slot
                        // 12. Other types put EchoCurveRw into slot 2 and leave slot 12 empty. The
                        // scan rate chosen for slot 2 further down mirrors this split.
                        if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                        {
                            shot.Items[2] = new EchoShotItem(EchoShot.EchoShotItems.Rohwertkurve, VariablesAccess.GetValue("EchoCurveRwLin"));  
                            shot.Items[12] = new EchoShotItem(EchoShot.EchoShotItems.log_Echokurve, VariablesAccess.GetValue("EchoCurveRw"));
                        }
                        else
                        {
                            shot.Items[2] = new EchoShotItem(EchoShot.EchoShotItems.Rohwertkurve, VariablesAccess.GetValue("EchoCurveRw"));  
                            shot.Items[12] = new EchoShotItem(EchoShot.EchoShotItems.log_Echokurve, "");  
                        }

                        // The start of the measuring range is parsed directly into MB_Start. The
                        // end is kept as slot 8 and may be replaced after the curves are checked.
                        shot.MB_Start = DtmMethodsBase.DoubleParse(VariablesAccess.GetValue("EchoCurveRangeLimitStart"));
                        shot.Items[5] = new EchoShotItem(EchoShot.EchoShotItems.Distanz,VariablesAccess.GetValue("EchoCurveDistance")); 
                        shot.Items[7] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen,VariablesAccess.GetValue("EchoCurveApproval")); 
                        // The distance status is always written as the constant "0", not read from
                        // a variable.
                        shot.Items[6] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status,"0");
                        shot.Items[30] = new EchoShotItem(EchoShot.EchoShotItems.Percent, VariablesAccess.GetValue("EchoCurvePercent")); 

                        // Second-distance and interface items exist only for flex devices whose
                        // DeviceTypeNo is "67". Every other P2 device leaves slots 16 to 18 unset.
                        if ((subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex) && (subDeviceId.DeviceTypeNo == "67"))
                        {
                            shot.Items[16] = new EchoShotItem(EchoShot.EchoShotItems.Distanz_2,VariablesAccess.GetValue("EchoCurveDistance2")); 
                            shot.Items[18] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen_2,VariablesAccess.GetValue("EchoCurveApprovalInterface")); 
                            shot.Items[17] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status_2,"0");
                        }

                        shot.Items[10] = new EchoShotItem(EchoShot.EchoShotItems.St_Steigung_a, VariablesAccess.GetValue("GradientFSTFront")); 
                        shot.Items[11] = new EchoShotItem(EchoShot.EchoShotItems.St_Steigung_e, VariablesAccess.GetValue("GradientFSTback")); 

                        // The physical and percent values of the two adjustment points are read to
                        // extrapolate the physical value at 0 % and at 100 %.
                        double adiffmax = DtmMethodsBase.DoubleParse(VariablesAccess.GetValue("AdjustMaxPhysical"));                  
                        double adiffmin = DtmMethodsBase.DoubleParse(VariablesAccess.GetValue("AdjustMinPhysical"));                                                                         
                        double apromax = DtmMethodsBase.DoubleParse(VariablesAccess.GetValue("AdjustMaxPercent"));           
                        double apromin = DtmMethodsBase.DoubleParse(VariablesAccess.GetValue("AdjustMinPercent"));            

                        // MA_Diff is the physical value at 0 %, found by stepping back apromax
                        // percent along the line through both adjustment points. Example: max 1 at
                        // 90 %, min 9 at 10 % gives a slope of -8/80 = -0.1, so MA_Diff = 1 - 90 *
                        // -0.1 = 10.
                        double MA_Diff = adiffmax - apromax*(adiffmax - adiffmin) / (apromax - apromin); //adiffmin ist zwar nicht 0,0, aber adiffmin ist unsinnig.   
                        // MB_Diff adds 100 percent of the slope to the 0 % value. With the same
                        // numbers, 10 + 100 * -0.1 = 0, so Max_Abgleich is 0 and Min_Abgleich is
                        // 10. Both are rounded to seven decimals.
                        double MB_Diff = MA_Diff + 100 * (adiffmax - adiffmin) / (apromax - apromin);         
                        shot.Max_Abgleich = Math.Round(MB_Diff,7); 
                        shot.Min_Abgleich = Math.Round(MA_Diff,7);

                        // Slot 15 (AufzeichnungsRaster) is set to "0" on both platforms.
                        shot.Items[15] = new EchoShotItem(EchoShot.EchoShotItems.AufzeichnungsRaster,"0");

                    }
                    else if (context.Plattform == "P3")
                    {
                         sensorInfo.Version = EchoFileBase.CurrentFileVersionP3;

                        string[] EchoDataOld;       

                        //ALLE CurveTypes bieten Echokurve und Echodaten, P3 verbindet noch Zusatzdaten, daher zwei Tabs mit +1 Curve und +1 Data.
                        //Vorsicht Trenzeichen kann auch # sein                  
                        string echoCurveString;
                        // On P3 the EchoCurve variable may hold several '#'-separated parts. Part
                        // 0 is parsed as the date, and the following parts hold individual curves.
                        echoCurveString = VariablesAccess.GetValue("EchoCurve");
                        EchoDataOld = echoCurveString.Split('#');             
                        
                        // Flex needs at least three parts and stores only part 1, in slot 32. With
                        // fewer than three parts, flex gets no echo curve at all. The later range
                        // check reads slot 32 by number for this reason.
                        if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                        {
                            if (EchoDataOld.Length >= 3)
                            {
                                shot.DateValue = DtmMethodsBase.DoubleParse(EchoDataOld[0]);
                                shot.Items[32] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, EchoDataOld[1]);
                            }
                        }
                        else if (EchoDataOld.Length >= 4)
                        {
                            shot.DateValue = DtmMethodsBase.DoubleParse(EchoDataOld[0]);
                            shot.Items[21] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, EchoDataOld[1]);
                            shot.Items[20] = new EchoShotItem(EchoShot.EchoShotItems.DetectionCurveP3, EchoDataOld[2]); 
                            shot.Items[22] = new EchoShotItem(EchoShot.EchoShotItems.RawCurveP3, EchoDataOld[3]); 
                        }
                        else shot.Items[21] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, VariablesAccess.GetValue("EchoCurve")); 


                        //Echodata
                        string echoDataString;
                        echoDataString = VariablesAccess.GetValue("EchoData");
                        // EchoData follows the same rule. With three or more parts, part 0
                        // replaces the date parsed from EchoCurve, part 1 becomes the echo list
                        // and part 2 the false-signal list. Otherwise the whole string becomes the
                        // echo list.
                        EchoDataOld = echoDataString.Split('#');
                        if (EchoDataOld.Length >= 3)
                        {
                            shot.DateValue = DtmMethodsBase.DoubleParse(EchoDataOld[0]);
                            shot.Items[23] = new EchoShotItem(EchoShot.EchoShotItems.EchosP3, EchoDataOld[1]);
                            shot.Items[26] = new EchoShotItem(EchoShot.EchoShotItems.FalseSignalsP3, EchoDataOld[2]);
                        }
                        else shot.Items[23] = new EchoShotItem(EchoShot.EchoShotItems.EchosP3, VariablesAccess.GetValue("EchoData"));

                        //FalseSignal
                        shot.Items[24] = new EchoShotItem(EchoShot.EchoShotItems.FalseSignalCurveP3, VariablesAccess.GetValue("FalseSignalSuppression"));

                        //Offset
                        shot.Items[15] = new EchoShotItem(EchoShot.EchoShotItems.AufzeichnungsRaster,"0");

                        // Additional curve data goes to slot 36 with the flex-specific kind on
                        // flex devices, and to slot 27 with the generic kind on all others.
                        if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                        {
                            shot.Items[36] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3, VariablesAccess.GetValue("EchoCurveAddData"));
                            AdditionalInformationEchoCurveP3Flex addInfo = (AdditionalInformationEchoCurveP3Flex)shot.GetItemData(36);
                        }
                        else shot.Items[27] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurve, VariablesAccess.GetValue("EchoCurveAddData"));  
                        
                        // MB_Start starts at 0 on P3, so the XOffset checks below can only move it
                        // to a negative value, never above zero.
                        shot.MB_Start = 0;
                    }

                    //benötigte zusätzliche Informationen ermitteln.
                     
                    //Abtastrate wird expl. gesetzt, daher muss der Bereich berechnet werden ind er Datei gecastet wird.
                    //Hole die ggf. geänderte Eingrenzung. (Nicht ganz richtig, wenn die Datei geladen wird, nicht aber
                    //der Bereich geändert wird uns das auslesen-Fenster offen ist.
                    double dUserRange = 1.0;
                    // The sentinels MaxValue and MinValue stay inverted unless a curve supplies
                    // amplitude limits. The flex zoom further down only runs when dMinValue <
                    // dMaxValue, which is true only after at least one such curve was found.
                    double dMinValue = double.MaxValue;
                    double dMaxValue = Double.MinValue;
                    // Each P2 curve that is present sets the shot date, so the last one checked
                    // (the raw-value curve) wins. Each also gets its total scan rate from a
                    // variable and raises dUserRange to its range end. Example: ends 8.0 and 12.5
                    // give a dUserRange of 12.5, and dUserRange is never below 1.0.
                    if (context.Plattform == "P2")
                    {
                        EchoKurveData tempEchoCurve;

                        tempEchoCurve = (EchoKurveData)shot.GetItemData((int)EchoShot.EchoShotItems.Stoerechokurve);
                        if (tempEchoCurve != null)
                        {
                             shot.DateValue = tempEchoCurve.Date;
                             tempEchoCurve.AbtastrateGesamt = VariablesAccess.GetDblValue("FalseSignalScanRate");
                             if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                    dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                        }

                        tempEchoCurve = (EchoKurveData)shot.GetItemData((int)EchoShot.EchoShotItems.log_Echokurve);
                        if (tempEchoCurve != null)
                        {
                             shot.DateValue = tempEchoCurve.Date;
                             tempEchoCurve.AbtastrateGesamt = VariablesAccess.GetDblValue("EchoCurveScanRateRw");
                             if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                        }

                        tempEchoCurve = (EchoKurveData)shot.GetItemData((int)EchoShot.EchoShotItems.Echokurve);
                        if (tempEchoCurve != null)
                        {
                             shot.DateValue = tempEchoCurve.Date;
                             tempEchoCurve.AbtastrateGesamt = VariablesAccess.GetDblValue("EchoCurveScanRate");
                             if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                  dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                        }

                        tempEchoCurve = (EchoKurveData)shot.GetItemData((int)EchoShot.EchoShotItems.Rohwertkurve);
                        if (tempEchoCurve != null)
                        {
                             shot.DateValue = tempEchoCurve.Date;
                             // The scan rate variable matches the curve stored in slot 2: the
                             // linear rate for flex, the Rw rate for all other types.
                             if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                                  tempEchoCurve.AbtastrateGesamt = VariablesAccess.GetDblValue("EchoCurveScanRateLin");
                            else tempEchoCurve.AbtastrateGesamt = VariablesAccess.GetDblValue("EchoCurveScanRateRw");                           
                            if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                  dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                        }

                        // This unboxes GetItemData for MB_Ende, so that slot must yield a boxed
                        // double.
                        double dEchoCurveRangeLimitEnd = (double)shot.GetItemData((int)EchoShot.EchoShotItems.MB_Ende);
                        // The (int) cast truncates, so any range end below 1, such as 0.7, counts
                        // as unset. The end is then replaced by dUserRange. A larger stored end
                        // that still falls short of the widest curve is replaced too. Example: a
                        // stored end of 10 with a curve ending at 12.5 becomes 12.5.
                        if ((int)dEchoCurveRangeLimitEnd == 0 || dEchoCurveRangeLimitEnd < dUserRange)
                            shot.Items[(int)EchoShot.EchoShotItems.MB_Ende] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, dUserRange.ToString()); 
                    }
                    else if (context.Plattform == "P3")
                    {
                        CurveDataP3 tempEchoCurve;

                        //Bei P3 mehr als bei P2.
                        tempEchoCurve = (CurveDataP3)shot.GetItemData((int)EchoShot.EchoShotItems.FalseSignalCurveP3);
                        if (tempEchoCurve != null)
                        {
                            if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                    dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                            if (-tempEchoCurve.XOffset < shot.MB_Start)
                                    shot.MB_Start = -tempEchoCurve.XOffset;
                        }

                        tempEchoCurve = (CurveDataP3)shot.GetItemData((int)EchoShot.EchoShotItems.DetectionCurveP3);
                        if (tempEchoCurve != null)
                        {
                            if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                    dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                            if (-tempEchoCurve.XOffset < shot.MB_Start)
                                    shot.MB_Start = -tempEchoCurve.XOffset;
                        }

                        tempEchoCurve = (CurveDataP3)shot.GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3);
                        if (tempEchoCurve != null)
                        {
                            if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                            if (-tempEchoCurve.XOffset < shot.MB_Start)
                                shot.MB_Start = -tempEchoCurve.XOffset;
                        }

                        tempEchoCurve = (CurveDataP3)shot.GetItemData((int)EchoShot.EchoShotItems.RawCurveP3);
                        if (tempEchoCurve != null)
                        {
                            if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                            if (-tempEchoCurve.XOffset < shot.MB_Start)
                                shot.MB_Start = -tempEchoCurve.XOffset;
                        }

                        // Slot 32 holds the flex echo curve stored above. This slot and
                        // RawCurveP3Volt are the only curves whose MinValue and MaxValue feed the
                        // zoom limits.
                        tempEchoCurve = (CurveDataP3)shot.GetItemData(32);
                        if (tempEchoCurve != null)
                        {
                            if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                            if (-tempEchoCurve.XOffset < shot.MB_Start)
                                shot.MB_Start = -tempEchoCurve.XOffset;
                            if (tempEchoCurve.MinValue < dMinValue)
                                dMinValue = tempEchoCurve.MinValue;
                            if (tempEchoCurve.MaxValue > dMaxValue)
                                dMaxValue = tempEchoCurve.MaxValue;
                        }

                        tempEchoCurve = (CurveDataP3)shot.GetItemData((int)EchoShot.EchoShotItems.RawCurveP3Volt);
                        if (tempEchoCurve != null)
                        {
                            if (tempEchoCurve.BereichseingrenzungEnd > dUserRange)
                                dUserRange = tempEchoCurve.BereichseingrenzungEnd;
                            if (-tempEchoCurve.XOffset < shot.MB_Start)
                                shot.MB_Start = -tempEchoCurve.XOffset;
                            if (tempEchoCurve.MinValue < dMinValue)
                                dMinValue = tempEchoCurve.MinValue;
                            if (tempEchoCurve.MaxValue > dMaxValue)
                                dMaxValue = tempEchoCurve.MaxValue;
                        }

                        sensorInfo.Version = EchoFileBase.CurrentFileVersionP3;
                        // Sensor amplitude limits depend on the device family. Flex gets a fixed
                        // ±2500 mV window with Max_dB "0". Puls uses "150" when
                        // ElectronicsVariantPulsRadar equals 3 and "130" otherwise. Every other
                        // type uses "150".
                        if(P3Functions.IsFlex(context.DeviceTypeId))
                        {
                            sensorInfo.Max_dB = "0";
                            sensorInfo.Max_mV = "2500";
                            sensorInfo.Min_mV = "-2500";
                        }
                        else if (P3Functions.IsPuls(context.DeviceTypeId))                        
                        {
                            if (devData.GetVariable("ElectronicsVariantPulsRadar").ValueInt == 3)
                                //Die 150 für PulsPlus Power sind am 17.04.2014 nachgefragt worden.
                                sensorInfo.Max_dB = "150";
                            else sensorInfo.Max_dB = "130";
                        }
                        else sensorInfo.Max_dB = "150";
                        
                        // On P3 the range end is always overwritten with the widest range found,
                        // unlike P2, which keeps a larger stored end.
                        shot.Items[8] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende,dUserRange.ToString()); 
                    }
                    // Echo Kurve zeichnen
                    EchoPictureInfo info = new EchoPictureInfo();
                    EchoCurveViewer viewer = new EchoCurveViewer();
                    Size s;
                    //Unterscheidung wird in GetBitmap gemacht, ist keine Seite für Flex fix.
                    //No-Medium-Cable Kurven werden auch über GetBitmap gerechnet, wobei CV für no-Medium wie logarithmisch behandelt wird.
                    s = new Size(600, 450);

                    // The viewer's drawing area is 600 by 450, while GetBitmap below is asked for
                    // 600 by 400.
                    viewer.DrawingArea = s;

                    // DeviceTypeNo, first set from the context device type id, is replaced here by
                    // the SubDeviceType variable before the sensor info reaches the viewer.
                    sensorInfo.DeviceTypeNo = VariablesAccess.GetValue("SubDeviceType");

                    DtmMethodsBase myFunctions;
                    DtmMethodArgument arg;
                    // The function set is looked up by the context's function namespace. The
                    // voltage offset for the sensor info comes from that set's FlexVoltageOffset,
                    // given the device data, context and dictionary.
                    myFunctions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    //immer, damit Werte wie DeviceUnit verfügbar sind, die im Spice File fehlen.
                    arg = new DtmMethodArgument(devData, context, dictionary);
                    sensorInfo.Spg_offset = myFunctions.FlexVoltageOffset(arg);

                    int iIndex;
                    // The distance unit index comes from DeviceUnit. When that reads 0, the
                    // PhysicalValueUnit variable is used instead.
                    iIndex = VariablesAccess.GetIntValue("DeviceUnit");
                    if (iIndex == 0)
                    {
                        //Notloesung, da devData im Spiceimport nicht gesetzt wird.
                        iIndex = VariablesAccess.GetIntValue("DeviceUnits_PhysicalValueUnit");
                    }
                    UnitList units = new UnitList(context.TypeData.UnitTableSelection);
                    // With the PB unit table, the index is first mapped to the matching HART unit.
                    // From here on iIndex is always a HART unit index, which the HART UnitList,
                    // the viewer and the meter conversions in the tables rely on.
                    if (context.TypeData.UnitTableSelection == "PB")
                    {
                        //ObjectKenner / NotilusFalls wird verhindert, daß hier PB Einheiten landen.
                        //Daher Hart Serial Unit anlegen und auslesen.
                        //Warum gerade hier nochmal übersetzen?, weil es auch kodierte Arrays geben kann, deren Index
                        //ermittelt werden müsste. Gerade bei der Kurve getan, da letztendlich nur sie die anderen Werte beinflusst.
                        iIndex = new UnitList(context.TypeData.UnitTableSelection).GetHartUnit(iIndex);
                    }
                    viewer.ShowUnit = iIndex;
                    units = new UnitList("HART");
                    // sEinheit is the unit text appended in brackets to the distance and width
                    // column headers.
                    string sEinheit = units.Unit(iIndex);
                    // The viewer receives the sensor info and the filled shot before names, labels
                    // and zoom are set, and GetBitmap then renders from this combined state.
                    viewer.SetSensorInfo(sensorInfo);
                    viewer.SetData(shot);

                    //P3 und diese anderen Benungen
                    if (context.Plattform == "P3")
                    {
                        if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                              viewer.SetCurvesName(dictionary.Text("2807"), dictionary.Text("2797"), "","");
                        else  viewer.SetCurvesName(dictionary.Text("2807"), dictionary.Text("2806"), dictionary.Text("178"), dictionary.Text("user1_sId_89"));
                        viewer.SondenLaengeText = dictionary.Text("4702");
                        viewer.StoersignalAusblendungText = dictionary.Text("178");
                    }
                    else if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                         viewer.SetCurvesName(dictionary.Text("2807"), dictionary.Text("2797"), dictionary.Text("178"), dictionary.Text("2799"));
                    else viewer.SetCurvesName(dictionary.Text("2807"), dictionary.Text("2806"), dictionary.Text("178"), dictionary.Text("2799"));

                    viewer.DistanzString = dictionary.Text("8");
                    viewer.DistanzTrennschicht = dictionary.Text("130");
                    viewer.DistanzFuellstand = dictionary.Text("user2_sId_825");
                    viewer.DistanzProzentString = dictionary.Text("9");

                    viewer.Plattform = context.Plattform;

                    // The zoom applies only to flex P3 data with a valid amplitude span. The span
                    // is padded by 0.1 and rounded to one decimal. Example: min 0.23 and max 1.87
                    // become 0.1 and 2.0. The horizontal span runs from MB_Start to the MB_Ende
                    // computed above.
                    if ((sensorInfo.IsFlexP3()) && (dMinValue < dMaxValue))
                    {
                        dMaxValue = (float)Math.Round(dMaxValue + 0.1f, 1);
                        dMinValue = (float)Math.Round(dMinValue - 0.1f, 1);
                        viewer.Zoom(shot.MB_Start, (double)shot.GetItemData((int)EchoShot.EchoShotItems.MB_Ende), dMinValue, dMaxValue);
                    }

                    // info is passed by ref, so GetBitmap may write to it.
                    Bitmap img = viewer.GetBitmap(new Size(600, 400), ref info);              

                    //Tabelle für Echodaten
                    SXmlElement pageElement = new SXmlElement("Parameter");
                    Documentation.AddAttribute("Name", "EchoCurve", pageElement);
                    Documentation.AddAttribute("Text", dictionary.Text("2807"), pageElement);
                    Documentation.AddAttribute("Visible", true.ToString(), pageElement);
                    Documentation.AddAttribute("Synchronized", true.ToString(), pageElement);
                    SXmlElement subelement = new SXmlElement("Image");
                    Documentation.AddAttribute("Name", "EchoCurve", subelement);
                    pageElement.AddElement(subelement);
                    parentElement.AddElement(pageElement);
                    // The images collection is created on first use and is shared by everything
                    // that adds pictures to it.
                    if (images == null)
                    {
                        images = new PictureCollection();
                    }
                    Picture pic = new Picture(img);
                    pic.Name = "EchoCurve";
                    pic.Text = "EchoCurve.png";
                    // Any earlier picture named EchoCurve is removed first, so regenerating the
                    // page leaves exactly one such entry.
                    if (images.GetItemByName(pic.Name) != null)
                    {
                        images.Remove(images.GetItemByName(pic.Name));
                    }
                    images.Add(pic);

                    //Tabelle für Echodaten
                    pageElement = new SXmlElement("Parameter");
                    Documentation.AddAttribute("Name", "EchoData", pageElement);
                    Documentation.AddAttribute("Text", dictionary.Text("3421"), pageElement);
                    Documentation.AddAttribute("Visible", true.ToString(), pageElement);
                    Documentation.AddAttribute("Synchronized", true.ToString(), pageElement);
                    SXmlElement table = new SXmlElement("Table");
                    Documentation.AddAttribute("Name", "EchoDataTable", table);
                    Documentation.AddAttribute("Visible", true.ToString(), table);
                    // Each platform builds its own set of echo-table columns. Each echo becomes
                    // one parameter per column, named with its 1-based number, such as
                    // EchoDataDist1.
                    if (context.Plattform == "P2")
                    {
                        SXmlElement column = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Distance", column);
                        Documentation.AddAttribute("Text", dictionary.Text("2802") + " [" + sEinheit + "]", column);

                        SXmlElement column2 = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Amplitude", column2);
                        Documentation.AddAttribute("Text", dictionary.Text("2706") + " [dB]", column2);

                        SXmlElement column3 = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Width", column3);
                        Documentation.AddAttribute("Text", dictionary.Text("2804") + " [" + sEinheit + "]", column3);

                        SXmlElement column4 = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "EffectiveEcho", column4);
                        Documentation.AddAttribute("Text", dictionary.Text("2805") + " [%]", column4);

                        SXmlElement column5 = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "RelativAmplitude", column5);
                        Documentation.AddAttribute("Text", dictionary.Text("2704") + " [dB]", column5);

                        SXmlElement column6 = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Treshold", column6);
                        Documentation.AddAttribute("Text", dictionary.Text("2703") + " [dB]", column6);

                        // If the Echos slot yields no data, neither the table nor its EchoData
                        // parameter element is added to the page.
                        EchodatenType echoData = (EchodatenType)shot.GetItemData((int)EchoShot.EchoShotItems.Echos);
                        if (echoData != null)
                        {
                            int anzahlEchos = echoData.AnzahlEchos;
                            EchoDataElement[] echoDatenEK = echoData.EchoDatenEK;
                            // The loop runs to AnzahlEchos, not to the array length, so
                            // EchoDatenEK must hold at least that many entries.
                            for (int i = 0; i < anzahlEchos; i++)
                            {
                                // Position and width are stored in metres and converted to the
                                // chosen HART unit before formatting with two decimals.
                                double ortKorr = UnitConversionTable.ConvertUnit(echoDatenEK[i].OrtKorr, HARTUnits.HART_Meter, iIndex);
                                double laenge = UnitConversionTable.ConvertUnit(echoDatenEK[i].Laenge, HARTUnits.HART_Meter, iIndex);
                                AddParameter("EchoDataDist" + (i + 1).ToString(), (i + 1).ToString(), ortKorr.ToString("0.00"), column);
                                AddParameter("EchoDataAmp" + (i + 1).ToString(), (i + 1).ToString(), echoDatenEK[i].AmpNorm.ToString("0"), column2);
                                AddParameter("EchoDataWidth" + (i + 1).ToString(), (i + 1).ToString(), laenge.ToString("0.00"), column3);
                                // Nutz is divided by 10 for display with one decimal. For example,
                                // 853 is shown as 85.3.
                                AddParameter("EchoDataEff" + (i + 1).ToString(), (i + 1).ToString(), (((float)echoDatenEK[i].Nutz) / 10).ToString("0.0"), column4);
                                AddParameter("EchoDataRelAmp" + (i + 1).ToString(), (i + 1).ToString(), echoDatenEK[i].RelAmplitude.ToString("0"), column5);
                                AddParameter("EchoDataTres" + (i + 1).ToString(), (i + 1).ToString(), echoDatenEK[i].Schwellwert.ToString("0"), column6);
                            }
                            table.AddElement(column);
                            table.AddElement(column2);
                            table.AddElement(column3);
                            table.AddElement(column4);
                            table.AddElement(column5);
                            table.AddElement(column6);
                            pageElement.AddElement(table);
                            parentElement.AddElement(pageElement);
                        }
                    }
                    else if (context.Plattform == "P3")
                    {
                        SXmlElement columnID = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "ID", columnID);
                        Documentation.AddAttribute("Text", dictionary.Text("2709"), columnID);


                        SXmlElement columnW = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Place", columnW);
                        Documentation.AddAttribute("Text", dictionary.Text("2802") + " [" + sEinheit + "]", columnW);

                        SXmlElement columnH = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Amplitude", columnH);
                        // The amplitude header unit is dB for puls and fmcw and mV for flex. Any
                        // other measuring type gets a column without a Text attribute. The same
                        // holds for the reliability column below.
                        if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls
                            || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
                            Documentation.AddAttribute("Text", dictionary.Text("2706") + " [dB]", columnH);
                        else if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                            Documentation.AddAttribute("Text", dictionary.Text("2706") + " [mV]", columnH);

                        SXmlElement columnP = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Width", columnP);
                        Documentation.AddAttribute("Text", dictionary.Text("2804") + " [" + sEinheit + "]", columnP);

                        SXmlElement columnS = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "FalseEcho", columnS);
                        Documentation.AddAttribute("Text", dictionary.Text("user1_sId_368") + " [%]", columnS);

                        SXmlElement columnM = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Reliability", columnM);

                        if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls
                                || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
                            Documentation.AddAttribute("Text", dictionary.Text("4654") + " [dB]", columnM);
                        else if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                            Documentation.AddAttribute("Text", dictionary.Text("user1_sId_120426_144043") + " [mV]", columnM);
                        
                        SXmlElement columnZ = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Mobility", columnZ);
                        Documentation.AddAttribute("Text", dictionary.Text("user1_sId_94") + " [%]", columnZ);

                        SXmlElement columnF = null;
                        columnF = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Level", columnF);
                        Documentation.AddAttribute("Text", dictionary.Text("user2_sId_598") + " [%]", columnF);

                        //Wenn P3 ist Echodata auslesen
                        string echoDataString;
                        echoDataString = VariablesAccess.GetValue("EchoData");
                        string[] EchoDataNew;
                        EchoDataNew = echoDataString.Split('#');
                        // The table is built only when EchoData has at least three '#'-separated
                        // parts. This is the same case in which the echo list was taken from part
                        // 1 rather than from the whole string.
                        if (EchoDataNew.Length >= 3)
                        {
                            EchosDataP3 echoData = (EchosDataP3)shot.GetItemData((int)EchoShot.EchoShotItems.EchosP3);
                            if (echoData != null)
                            {
                                int anzahlEchos = echoData.AnzahlEchos;
                                EchoDataElementP3[] echoDatenP3 = echoData.EchoDatenP3;
                                for (int i = 0; i < anzahlEchos; i++)
                                {
                                    double ort = UnitConversionTable.ConvertUnit(echoDatenP3[i].Ort, HARTUnits.HART_Meter, iIndex);
                                    double laenge = UnitConversionTable.ConvertUnit(echoDatenP3[i].Laenge, HARTUnits.HART_Meter, iIndex);
                                    AddParameter("EchoDataId" + (i + 1).ToString(), (i + 1).ToString(), echoDatenP3[i].IdNr.ToString("0"), columnID);
                                    // P3 positions and widths are shown with three decimals, where
                                    // P2 uses two.
                                    AddParameter("EchoDataDist" + (i + 1).ToString(), (i + 1).ToString(), ort.ToString("0.000"), columnW);
                                    AddParameter("EchoDataAmp" + (i + 1).ToString(), (i + 1).ToString(), echoDatenP3[i].Amplitude.ToString("0.0"), columnH);
                                    AddParameter("EchoDataWidth" + (i + 1).ToString(), (i + 1).ToString(), laenge.ToString("0.000"), columnP);
                                    AddParameter("EchoDataStoerW" + (i + 1).ToString(), (i + 1).ToString(), echoDatenP3[i].Stoerechow.ToString("0.0"), columnS);
                                    AddParameter("EchoDataMeasS" + (i + 1).ToString(), (i + 1).ToString(), echoDatenP3[i].Messsicherheit.ToString("0.0"), columnM);
                                    AddParameter("EchoDataMobili" + (i + 1).ToString(), (i + 1).ToString(), echoDatenP3[i].Mobilitaet.ToString("0.0"), columnZ);
                                    AddParameter("EchoDataFuellW" + (i + 1).ToString(), (i + 1).ToString(), echoDatenP3[i].Fuellstandsw.ToString("0.0"), columnF);
                                }
                                // Columns are added in a fixed order. The false-echo column is
                                // left out for flex, and the mobility column is left out for fmcw.
                                table.AddElement(columnW);
                                table.AddElement(columnH);
                                table.AddElement(columnP);
                                if (subDeviceId.MeasType != ZalvarenSubDeviceId.MeasuringTypes.flex)
                                    table.AddElement(columnS);
                                table.AddElement(columnM);
                                if (subDeviceId.MeasType != ZalvarenSubDeviceId.MeasuringTypes.fmcw)
                                    table.AddElement(columnZ);
                                table.AddElement(columnF);
                                pageElement.AddElement(table);
                                parentElement.AddElement(pageElement);
                            }
                        }
                    }
                    // stoerEditieren gets the same page name, parent element and block number, so
                    // whatever it adds follows the echo curve elements. It is reached only when
                    // the early exit above did not fire.
                    stoerEditieren(sPageName, parentElement, BlockNo);
                    return 1;
                }
            }
        }
