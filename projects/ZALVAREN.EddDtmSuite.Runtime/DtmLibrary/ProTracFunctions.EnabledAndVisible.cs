using System;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class ProTracFunctions: PlicsMethods
    {                               
        #region DeviceMemoryWindowList
        /// <summary>
        /// Bereitstellung der im Geräte-Speicherfenster anzuzeigenden Informationen. 
        /// Systemdiagnosen
        /// </summary>
        /// <returns>Informationspaket für das Geräte-Speicherfenster</returns>
        [DtmFunction("Diagnosewerte die im DTM-Gerätespeicherfenster angezeigt werden")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public MvItemInfoList DeviceMemoryWindowList(DtmMethodArgument arg)
        {
            /* create ZalvarenSubDeviceId from received device type id */
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busType = subDevId.BusType;
            ZalvarenSubDeviceId.MeasuringTypes measuringType = subDevId.MeasType;
            MvItemInfoList list = new MvItemInfoList();
            list.Blocks = new MvItemInfoListCollection();
            // The list always holds exactly one block, whatever the bus or measuring type is.
            MvItemInfo block = new MvItemInfo("DeviceTrend", arg.Dictionary.Text("editor1_sId_241"));
            block.ContentType = "Value";
            list.Blocks.Add(block);

            return list;
        }

        #endregion

        #region StandardizationTriggerList
        /// <summary>
        /// Ermittlung der Optionen für den Parameter "Trigger".
        /// Die StandardizationTriggerList-Methode wird vom FDT-Client aufgerufen, um alle verfügbaren Dropdown-Listen-Optionen für den Parameter "Trigger" zu erhalten.
        /// Liefert die Optionen für den Parameter "Trigger" zurück.
        /// </summary>
        /// <returns> Ein SelectionList Objekt, das die für das Dropdown-Feld verfügbaren Optionen enthält.</returns>       
        [DtmFunction(@"Zyklische automatische Istwertkorrektur")]
        [UsedFunctions("")]
        [UsedVariables("")]
        [DDExportableList] 
        public SelectionList StandardizationTriggerList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            // The option keys "0" and "1" are the stored values of the parameter. The texts come
            // from the dictionary, so translations can change without affecting the stored data.
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("editor2_sId_140331_142420")));
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("editor2_sId_140331_142412")));
            return list;
        }

        #endregion
        #region IsCommunicationPossible
        /// <summary>
        /// ist ein Gerät im Online-Modus - wenn ja gebe true zurück
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn gerät Online - false wenn gerät Offline.</returns>
        [UsedFunctions("IsOnline")]
        [DtmFunction("ist das Gerät online?")]
        [UsedVariables("")]
        public Boolean IsCommunicationPossible(DtmMethodArgument arg)
        {
            bool bRetVal = false;
            // The result is just IsOnline(arg). It is kept as a separate function for the FDT
            // client.
            if(IsOnline(arg)) bRetVal = true; 
            return bRetVal;
        }
        #endregion
		#region EditorEnabled
        /// <summary>
        /// Abgleicheinheit nur editierbar, wenn noch keine Lin-Einträge vorhanden sind
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn keine LinPoints vorhanden - false wenn LinPoints vorhanden.</returns>
        [DtmFunction("Abgleicheinheit nur editierbar, wenn noch keine Lin-Einträge vorhanden sind")]
        [UsedFunctions("")]
        [UsedVariables("WeighCalibrationPoints")]
        public Boolean WeighAdjustUnitEnabled(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // The adjust unit is locked once at least one calibration point exists. Changing the
            // unit then would no longer match the stored points.
            if (arg.Variables.GetVariable("WeighCalibrationPoints").ValueInt > 0) bRetVal = false;                 
            return bRetVal;
        }
        #endregion
        #region NullRateEnabled
        /// <summary>
        /// Manuelle Eingabe der Nullrate nur offline u. im Service-Mode
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn offline und service-mode aktiv - false wenn online oder nicht service-mode.</returns>
        [DtmFunction("Manuelle Eingabe der Nullrate nur offline u. im Service-Mode")]
        [UsedFunctions("IsOffline,IsZalvarenService")]
        [UsedVariables("")]
        public Boolean WeighCalibrationNullRateEnabled(DtmMethodArgument arg)
        {
            bool bRetVal = false;
            DtmMethodsBase func = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            // Both conditions are needed: the device must be offline and the service mode must be
            // active. The service check is looked up through the function namespace of the current
            // context, not on this instance.
            if ((IsOffline(arg) == true) && (func.IsZalvarenService(arg) == true))
                bRetVal = true;            
            return bRetVal;
        }
        #endregion
        #region TotalizerEnable
        /// <summary>
        /// Elemente nur editierbar, wenn Summenzähler eingeschaltet ist
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn Summenzähler eingeschaltet - false wenn Summenzähler ausgeschaltet.</returns>
        [UsedFunctions("IsCompatibleVersion")]
        [DtmFunction("Elemente nur editierbar, wenn Summenzähler eingeschaltet ist")]
        [UsedVariables("TotalizerEnable")]
        public Boolean TotalizerEnable(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // The totalizer flag only matters on versions that pass IsCompatibleVersion("E"). On
            // other versions the elements stay editable whatever TotalizerEnable holds.
            if(IsCompatibleVersion("E",arg.Variables) && arg.Variables.GetVariable("TotalizerEnable").ValueInt == 0) bRetVal = false;                 
            return bRetVal;
        }
        #endregion
        #region VaporCorrectionFactorEnabled
        /// <summary>
        /// Elemente nur editierbar, wenn bereits eine Referenzpulsrate eingegeben wurde
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn Korrektur möglich - false wenn Korrektur nicht möglich.</returns>
        [UsedFunctions("")]
        [DtmFunction(@"Elemente nur editierbar, wenn bereits eine Referenzpulsrate eingegeben wurde")]
        [UsedVariables("")]
        public Boolean VaporCorrectionFactorEnabled(DtmMethodArgument arg) // Kümmert sich parallel 
        {
            return false;
        }
        #endregion

        #region PaEnable
        /// <summary>
        /// Disablen, wenn Änderung der PA Parameter gesperrt
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// false - wenn Änderung der PA Parameter gesperrt - true wenn Änderung der PA Parameter möglich.</returns>
        [UsedFunctions("")]
        [UsedVariables("PaSecurityLocking")]
        [DtmFunction("Disablen, wenn Änderung der PA Parameter gesperrt")]
        public Boolean PaSecurityLockingEnabled(DtmMethodArgument arg)
        {
            int status = arg.Variables.GetVariable("PaSecurityLocking").ValueInt;
            // Editing is allowed only when the lock variable equals exactly 2457. Every other
            // value, 0 included, counts as locked.
            return (status == 2457);
        }
        #endregion

        #region SilEnable
        /// <summary>
        /// Disablen, wenn SIL u. Stromausgang deaktiviert
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn SIL u. Stromausgang aktiv - false wenn SIL u. Stromausgang deaktiviert.</returns>
        [UsedFunctions("")]
        [UsedVariables("CurrentOutputActive,ApprovalSil")]
        [DtmFunction("Disablen, wenn SIL u. Stromausgang deaktiviert")]
        public Boolean CurrentOutputActiveEnabled(DtmMethodArgument arg) 
        {
            bool bRetVal=true;
            // The switch is disabled only when all three conditions hold: SIL approval equals 1,
            // the variable CurrentOutputActive exists, and it equals 0. In every other case it
            // stays enabled.
            if (arg.Variables.GetVariable("ApprovalSil").ValueInt==1 && arg.Variables.GetVariable("CurrentOutputActive") != null && arg.Variables.GetVariable("CurrentOutputActive").ValueInt == 0) 
                bRetVal = false;
            return bRetVal;
        }
        #endregion

        #region AbsorptionCoefficientVisible
        /// <summary>
        /// Anzeige der Absorptionskoeffizienten abhängig von der Anwendung
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [UsedFunctions("")]
        [DtmFunction("Anzeige der Absorptionskoeffizienten abhängig von der Anwendung")]
        [UsedVariables("ApplicationTypeSel")]
        public Boolean AbsorptionCoefficientVisible(DtmMethodArgument arg)
        {
            bool bRetVal = false;
            // The coefficients are shown only for applications 2, 4 and 9.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 2: 
                case 4: 
                case 9: 
                    bRetVal = true;
                    break;
                // Point level (3) is listed here only to state that it never shows the
                // coefficients. It returns false, the same as default.
                case 3: 
                    //AbsorptionCoefficientNoVisible!!!!!!!!!
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion

        #region BackgroundRadiationNotVisible
        /// <summary>
        /// Fenster Hintergrundstrahlung für Fremdstrahlungsalarm nicht anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [UsedFunctions("")]
        [DtmFunction("Fenster Hintergrundstrahlung für Fremdstrahlungsalarm nicht anzeigen")]
        [UsedVariables("ApplicationTypeSel,SsSlaveOutput,WeighScaleSumSlaveOutput,VaporSlaveOutput")]
        public Boolean BackgroundRadiationVisible(DtmMethodArgument arg)
        {
            // The default is to show the window. It is hidden for application 7 in every case. For
            // 6, 10 and 9 it is hidden only when the matching slave output is 0.
            bool bRetVal = true;   // FremdstrAlarmEinstChek(SsSlaveOutput=1) u. XRayOffChk(ApplicationType<>Radiography)
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 7:
                    bRetVal = false; 
                    break;
                case 6:
                    if(arg.Variables.GetVariable("SsSlaveOutput").ValueInt == 0)
                        bRetVal = false;
                    break;
                case 10: 
                    if(arg.Variables.GetVariable("WeighScaleSumSlaveOutput").ValueInt == 0)
                        bRetVal = false;
                    break;
                case 9: 
                    if(arg.Variables.GetVariable("VaporSlaveOutput").ValueInt == 0)
                        bRetVal = false;
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region PointLevelNumSamplesVisible
        /// <summary>
        ///  Parameter PointLevelNumSamples nur sichtbar wenn MinCount- u. MaxCountwerte aus dem Gerät sind 
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [DtmFunction(@"Parameter PointLevelNumSamples nur sichtbar wenn MinCount- u. MaxCountwerte aus dem Gerät sind ")]
        [UsedVariables("PointLevelCountRateMax,PointLevelCountRateMin")]
        [UsedFunctions("")]
        public Boolean PointLevelNumSamplesVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // The parameter stays visible only while both count-rate limits still have the
            // notChanged status. As soon as either one is edited, it is hidden.
            if (arg.Variables.GetVariable("PointLevelCountRateMax").Status != ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded || arg.Variables.GetVariable("PointLevelCountRateMin").Status != ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                bRetVal = false;
            return bRetVal;
        }
        #endregion
        #region PointLevelPercentDeltaiVisible
        /// <summary>
        ///   In der Ansicht 2 Pkt. Abgleich ist der Parameter nicht sichtbar
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [UsedFunctions("")]
        [UsedVariables("PointLevelAdjustMode")]
        [DtmFunction(@"Parameter nur bei 1-Punktabgleich anzeigen")]
        public Boolean PointLevelPercentDeltaiVisible(DtmMethodArgument arg) 
        {
            bool bRetVal = false;
            // Adjust mode 0 shows this parameter, while PointLevelCountRateMaxVisible uses mode 1.
            // A mode other than 0 or 1 hides both.
            if(arg.Variables.GetVariable("PointLevelAdjustMode").ValueInt == 0)
                bRetVal = true;
            return bRetVal;
        }
        #endregion
        #region PointLevelCountRateMaxVisible
        /// <summary>
        ///   In der Ansicht 1 Pkt. Abgleich ist der Parameter nicht sichtbar
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [UsedFunctions("")]
        [UsedVariables("PointLevelAdjustMode")]
        [DtmFunction(@"Parameter nur bei 2-Punktabgleich anzeigen")]
        public Boolean PointLevelCountRateMaxVisible(DtmMethodArgument arg)
        {
            bool bRetVal = false;
            if (arg.Variables.GetVariable("PointLevelAdjustMode").ValueInt == 1)
                bRetVal = true;
            return bRetVal;
        }
        #endregion

        #region IsDigitalInputFree
        /// <summary>
        /// Abfrage, ob der eine digitale Eingang schon verwendet ist
        /// </summary>
        /// <param name="mode">Der zu prüfende digitale Eingang</param>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn frei - false wenn belegt.</returns>
        [DtmFunction("Abfrage, ob der eine digitale Eingang schon verwendet ist")]
        [UsedVariables("InpXRayDig,InpAutostandardizeDig,InpProcessSpeed,InpFlow")]
        [UsedFunctions("")]
        public Boolean IsDigitalInputFree(enDigInput mode,DtmMethodArgument arg)
        {
            // Each source that holds the shared digital input makes it busy for every other
            // source. The check for the mode passed in is skipped, so a source never blocks
            // itself. Example: with InpXRayDig = 1, asking for inpDigXRay returns true, while
            // asking for inpDigAS returns false.
            bool bRetVal = true;    // gebe true(= frei) zurrück wenn kein anderer der Digitaleingänge id verwendet
                                    // InpXRayDig und MasterId.AutostandardizeMaster und PDS_MASTER_EXISTS und WeighSum.PDS_BSM_EXISTS und InpMoistTemp und InpMoist
            if ((mode != enDigInput.inpDigXRay) && (arg.Variables.GetVariable("InpXRayDig").ValueInt == 1)) bRetVal = false;  
            // Pkt. 4	der Eingang ist für den Trigger der Istwertkorrektur geblockt und kann als digitaler Eingang verwendet werden.
            if ((mode != enDigInput.inpDigAS) && (arg.Variables.GetVariable("InpAutostandardizeDig").ValueInt == 1)) bRetVal = false;
            // Only InpProcessSpeed values above 1 block the input here, that is 2 and 3. Value 1
            // is the analog source and is left to IsAnalogInputFree.
            if ((mode != enDigInput.inpDigBS) && (arg.Variables.GetVariable("InpProcessSpeed").ValueInt > 1)) bRetVal = false;
            // InpFlow 2 is the digital flow source, matching the value that
            // IsDigitalInputFrequencyUsed tests for.
            if ((mode != enDigInput.inpDigFlow) && (arg.Variables.GetVariable("InpFlow").ValueInt == 2)) bRetVal = false;      //  (InpFlow==DIGITAL)!
            return bRetVal;
        }
        #endregion
        #region IsDigitalInputUsed
        /// <summary>
        /// Abfrage, ob der eine digitale Eingang als Schalteingang verwendet wird
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforserlich sind</param>
        [UsedFunctions("IsDigitalInputFrequencyUsed,IsDigitalInputSwitchingUsed")]
        [UsedVariables("ApplicationTypeSel")]
        [DtmFunction("Abfrage, ob der eine digitale Eingang als Schalteingang verwendet wird")]
        public Boolean IsDigitalInputUsed(DtmMethodArgument arg) //Kümmert sich bei der Variablenanlage
        {
            bool bRetVal = false;
            // Digital input use is checked only for applications 1, 2, 4 and 5. For all others the
            // method returns false, even if an input variable is set.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 1: 
                case 2: 
                case 4: 
                case 5:
                    if (IsDigitalInputFrequencyUsed(arg)) bRetVal = true; 
                    if (IsDigitalInputSwitchingUsed(arg)) bRetVal = true;
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region IsDigitalInputFrequencyUsed
        /// <summary>
        /// Abfrage, ob der eine digitale Eingang als Frequenzeingang verwendet wird
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
       [UsedVariables("InpFlow,InpProcessSpeed")]
       [UsedFunctions("InpFlowMeterVisible,InpProcessSpeedVisible")]
       [DtmFunction("Abfrage, ob der eine digitale Eingang als Frequenzeingang verwendet wird")]
        public Boolean IsDigitalInputFrequencyUsed(DtmMethodArgument arg) //Kümmert sich bei der Variablenanlage
        {
            bool bRetVal = false;
            // The visibility check comes first, so a leftover InpFlow value on a page that is not
            // shown does not mark the input as used.
            if((InpFlowMeterVisible(arg) == true) && (arg.Variables.GetVariable("InpFlow").ValueInt == 2)) bRetVal = true;                 //  (InpFlow==DIGITAL)!
            if((InpProcessSpeedVisible(arg) == true) && (arg.Variables.GetVariable("InpProcessSpeed").ValueInt == 2)) bRetVal = true;      //  (InpProcessSpeed==DIGITAL) 
            return bRetVal;
        }
        #endregion
        #region IsDigitalInputFrequencyFlow
        /// <summary>
        /// Abfrage, ob der digitale Eingang als Frequenzeingang für Durchfluss verwendet wird
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedVariables("InpFlow")]
        [DtmFunction("Abfrage, ob der digitale Eingang als Frequenzeingang für Durchfluss verwendet wird")]
        [UsedFunctions("InpFlowMeterVisible")]
        public Boolean IsDigitalInputFrequencyFlow(DtmMethodArgument arg) //Kümmert sich bei der Variablenanlage
        {
            bool bRetVal = false;
            if ((InpFlowMeterVisible(arg) == true) && (arg.Variables.GetVariable("InpFlow").ValueInt == 2)) bRetVal = true;      //  (InpFlow==DIGITAL) 
            return bRetVal;
        }
        #endregion
        #region IsDigitalInputFrequencyProcessSpeed
        /// <summary>
        /// Abfrage, ob der digitale Eingang als Frequenzeingang für Prozessgeschwindigkeit verwendet wird
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
		[UsedFunctions("InpProcessSpeedVisible")]
		[UsedVariables("InpProcessSpeed")]
        [DtmFunction("Abfrage, ob der digitale Eingang als Frequenzeingang für Prozessgeschwindigkeit verwendet wird")]
        public Boolean IsDigitalInputFrequencyProcessSpeed(DtmMethodArgument arg) //Kümmert sich bei der Variablenanlage
        {
            bool bRetVal = false;
            if ((InpProcessSpeedVisible(arg) == true) && (arg.Variables.GetVariable("InpProcessSpeed").ValueInt == 2)) bRetVal = true;      //  (InpProcessSpeed==DIGITAL)
            return bRetVal;
        }
        #endregion
        #region IsDigitalInputSwitchingUsed
        /// <summary>
        /// Abfrage, ob der eine digitale Eingang als Schalteingang verwendet wird
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforserlich sind</param>
        [UsedVariables("InpXRayDig,InpAutostandardizeDig,InpProcessSpeed")]
        [UsedFunctions("InpProcessSpeedVisible")]
        [DtmFunction("Abfrage, ob der eine digitale Eingang als Schalteingang verwendet wird")]
        public Boolean IsDigitalInputSwitchingUsed(DtmMethodArgument arg) //Kümmert sich bei der Variablenanlage
        {//  InpXRayDig || InpAutostandardizeDig || (((OpBufMasterPDSemptySec == BSM_DO) || (OpBufMasterPDSfullSec == BSM_DO)) && PDS_MASTER_EXISTS) || (((OpWeigherPDSemptySec == BSM_DO) || (OpWeigherPDSfullSec == BSM_DO)) && WeighSum.PDS_BSM_CHECK && WeighSum.PDS_BSM_EXISTS))
            bool bRetVal = false;
            if (arg.Variables.GetVariable("InpXRayDig").ValueInt == 1)  bRetVal = true;                      
            if (arg.Variables.GetVariable("InpAutostandardizeDig").ValueInt == 1) bRetVal = true; 
            // InpProcessSpeed 3 counts as switching use, while 2 counts as frequency use in
            // IsDigitalInputFrequencyUsed. The two value sets must stay disjoint so that
            // IsDigitalInputUsed does not report a source under both kinds.
            if ((InpProcessSpeedVisible(arg) == true) && (arg.Variables.GetVariable("InpProcessSpeed").ValueInt == 3)) bRetVal = true;      //  (InpProcessSpeed==DIGITAL) 
            return bRetVal;
        }
        #endregion
        #region IsApplicationDensity
        /// <summary>
        /// Abfrage, ob eine Dichteanwendung ausgewählt ist
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedFunctions("")]
        [DtmFunction("Abfrage, ob eine Dichteanwendung ausgewählt ist")]
        [UsedVariables("ApplicationTypeSel")]
        public Boolean IsApplicationDensity(DtmMethodArgument arg) => (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == 2);
        #endregion
        #region IsApplicationWeighScale
        /// <summary>
        /// Abfrage, ob eine Massenstromanwendung ausgewählt ist
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedFunctions("")]
        [DtmFunction("Abfrage, ob eine Massenstromanwendung ausgewählt ist")]
        [UsedVariables("ApplicationTypeSel")]
        public Boolean IsApplicationWeighScale(DtmMethodArgument arg) => (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == 5);
        #endregion
        #region IsApplicationPointLevel
        /// <summary>
        /// Abfrage, ob eine Grenzstanderfassung ausgewählt ist
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Abfrage, ob eine Grenzstanderfassung ausgewählt ist")]
        [UsedFunctions("")]
        [UsedVariables("ApplicationTypeSel")]
        public Boolean IsApplicationPointLevel(DtmMethodArgument arg) => (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == 3);
        #endregion
        #region IsApplicationStdSlave
        /// <summary>
        /// Abfrage, ob eine Istwertkorrektur ausgewählt ist
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedFunctions("")]
        [DtmFunction("Abfrage, ob eine Istwertkorrektur ausgewählt ist")]
        [UsedVariables("ApplicationTypeSel")]
        public Boolean IsApplicationStdSlave(DtmMethodArgument arg) => (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == 8);
        #endregion
        #region IsAnalogInputUsed
        /// <summary>
        /// Abfrage, ob ein analoger Eingang verwendet wird
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedVariables("ApplicationTypeSel,OptTempcomp,InpFlow,InpProcessSpeed,InpMoist")]
        [DtmFunction("Abfrage, ob ein analoger Eingang verwendet wird")]
        [UsedFunctions("")]
        public Boolean IsAnalogInputUsed(DtmMethodArgument arg)
        {   //Kümmert sich bei der Variablenanlage                                                     
            bool bRetVal = false;                                 // MASS_FLOW           && OptTempcomp                              || (InpFlow==analog)           
            //Kümmert sich bei der Variablenanlage
            switch(arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                // Density (2) and application 4 use the analog input for temperature compensation
                // or flow.
                case 2: 
                case 4  :
                    if( ((arg.Variables.GetVariable("OptTempcomp").ValueInt == 1) ||                  
                        (arg.Variables.GetVariable("InpFlow").ValueInt == 1))) bRetVal = true;         //  OptTempcomp (internal, external)  ||  InpFlow
                    break;
                // Weigh scale (5) uses the analog input for process speed or moisture.
                case 5 :
                    if ((arg.Variables.GetVariable("InpProcessSpeed").ValueInt == 1) ||      // (InpProcessSpeed == AnalogBS) && !InpMoist                    
                        (arg.Variables.GetVariable("InpMoist").ValueInt == 1)) bRetVal = true;   // (InpMoist == AnalogMS) && !OptMoistcomp        
                    break;
                // These applications never use the analog input. They are listed only to state
                // this, and they give the same result as default.
                case 1:
                case 6:
                case 9:
                case 10:
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region ProcessValueUsed
        /// <summary>
        /// Abfrage, ob der Prozesswert angezeigt werden soll
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedVariables("ApplicationTypeSel,SsSlaveOutput,VaporSlaveOutput,WeighScaleSumSlaveOutput")]
        [DtmFunction("Abfrage, ob der Prozesswert angezeigt werden soll")]
        [UsedFunctions("")]
        public Boolean ProcessValueUsed(DtmMethodArgument arg)
        {   //Kümmert sich bei der Variablenanlage
            //                                                                                                             (Standardization || SteamSlave) && (SsSlaveOutput == BSM_ON)    
            //                                                                                                             (VaporMeasurement || SteamSlave) && (VaporSlaveOutput == BSM_ON)             
            //                                  (Standardization || WeighScaleSum) && (WeighScale.Calculation == SUM) && WeighScaleSumSlaveOutput == BSM_ON             
            bool bRetVal = false;
            // Applications 0, 1, 2, 4 and 5 always show the process value. Applications 6, 9 and
            // 10 show it only when their slave output is 1. Every other application hides it.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 0:     
                case 1:
                case 2:
                case 4: 
                case 5: 
                    bRetVal = true;
                    break;
                case 6: 
                    if (arg.Variables.GetVariable("SsSlaveOutput").ValueInt == 1)  bRetVal = true;             //  SsSlaveOutput == BSM_ON   
                    break;
                case 9:                                           //     VaporMeasurement || VaporSlave                    
                    if (arg.Variables.GetVariable("VaporSlaveOutput").ValueInt == 1)  bRetVal = true;          //      VaporSlaveOutput == BSM_ON                
                    break;
                case 10:
                    if (arg.Variables.GetVariable("WeighScaleSumSlaveOutput").ValueInt == 1)  bRetVal = true;  //  WeighScaleSumSlaveOutput == BSM_ON        
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region ProcessValueHartUsed
        /// <summary>
        /// Abfrage, ob der Prozesswert angezeigt werden soll(bei Hart)
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Abfrage, ob der Prozesswert angezeigt werden soll(bei Hart)")]
        [UsedFunctions("ProcessValueUsed,IsHart")]
        [UsedVariables("")]
        public Boolean ProcessValueHartUsed(DtmMethodArgument arg)
        {
            bool bRetVal = false;
            if ((ProcessValueUsed(arg) == true) && (IsHart(arg) == true)) bRetVal = true;
            return bRetVal;
        }
        #endregion
        #region DensityValueHartUsed
        /// <summary>
        /// Abfrage, ob die Dichte angezeigt werden soll(bei Hart)
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedVariables("ApplicationTypeSel")]
        [DtmFunction("Abfrage, ob die Dichte angezeigt werden soll(bei Hart)")]
        [UsedFunctions("IsHart")]
        public Boolean DensityValueHartUsed(DtmMethodArgument arg) //Kümmert sich parallel 
        {                    // DENSITY (TielVisTempAnalog) && (DTM)  bzw.     PROCESSVALUE, AND TielVisProcValue, and (DTM-DAS) (katalogabhängig)  
            bool bRetVal = false;
            // Shown only for HART together with application 4. No other variable is checked.
            if ((IsHart(arg) == true) && (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == 4))
                bRetVal = true;
            return bRetVal;
        }
        #endregion
        #region ProcessSpeedValueHartUsed
        /// <summary>
        /// Abfrage, ob die Dichte angezeigt werden soll(bei Hart)
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Abfrage, ob die Dichte angezeigt werden soll(bei Hart)")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("IsHart")]
        public Boolean ProcessSpeedValueHartUsed(DtmMethodArgument arg) //Kümmert sich parallel 
        {                    // (ApplicationType == WEIGHSCALE) && (InpProcessSpeed > NONE) && (DTM  && (ApplicationType == WEIGHSCALE) && ( (InpProcessSpeed == ANALOG_BS) || (InpProcessSpeed == DIGITAL_BS) )) 
            bool bRetVal = false;
            // Shown only for HART together with weigh scale (5). The process speed source is not
            // checked here.
            if ((IsHart(arg) == true) && (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == 5))
                bRetVal = true;
            return bRetVal;
        }
        #endregion
        #region TemperatureValueHartUsed
        /// <summary>
        /// Abfrage, ob die Temperatur angezeigt werden soll(bei Hart)
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Abfrage, ob die Temperatur angezeigt werden soll(bei Hart)")]
        [UsedFunctions("IsHart,InpTemperatureVisible")]
        [UsedVariables("")]
        public Boolean TemperatureValueHartUsed(DtmMethodArgument arg) //Kümmert sich parallel 
        {
            bool bRetVal = false;
            if ((IsHart(arg) == true) && (InpTemperatureVisible(arg)==true)) bRetVal = true;
            return bRetVal;
        }
        #endregion
        #region Ch??Used
        /// <summary>
        /// Abfrage, ob der Kanal angezeigt werden soll(bei Pa/Ff)
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Abfrage, ob die Channel 1 angezeigt werden soll(bei Pa/Ff)")]
        [UsedVariables("ChannelAvailable")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        public Boolean Ch01Used(DtmMethodArgument arg) //Kümmert sich bei der Tabellenanlage
        {                     // "PREASSE" && ChActive[1-10]
            // Channel indexes are zero-based, so Ch01Used checks bit or position 0 and Ch10Used
            // checks 9. Each ChNNUsed method differs only in this index.
            int ch=0;
            bool bRetVal = false;

            // Channels are only shown for PA or FF. On other bus types the ChannelAvailable value
            // is not read at all.
            if ((IsPa(arg) == true)||(IsFf(arg)==true))
               if(IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                     bRetVal = true;
            return bRetVal;     
        }

        [DtmFunction("Abfrage, ob die Channel 2 angezeigt werden soll(bei Pa/Ff)")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        [UsedVariables("ChannelAvailable")]
        public Boolean Ch02Used(DtmMethodArgument arg)
        {
            int ch = 1;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal; 
        }
        [DtmFunction("Abfrage, ob die Channel 3 angezeigt werden soll(bei Pa/Ff)")]
        [UsedVariables("ChannelAvailable")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        public Boolean Ch03Used(DtmMethodArgument arg)
        {
            int ch = 2;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal; 
        }
        [DtmFunction("Abfrage, ob die Channel 4 angezeigt werden soll(bei Pa/Ff)")]
        [UsedVariables("ChannelAvailable")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        public Boolean Ch04Used(DtmMethodArgument arg)
        {
            int ch = 3;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal; 
        }
        [DtmFunction("Abfrage, ob die Channel 5 angezeigt werden soll(bei Pa/Ff)")]
        [UsedVariables("ChannelAvailable")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        public Boolean Ch05Used(DtmMethodArgument arg)
        {
            int ch = 4;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal; 
        }
        [DtmFunction("Abfrage, ob die Channel 6 angezeigt werden soll(bei Pa/Ff)")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        [UsedVariables("ChannelAvailable")]
        public Boolean Ch06Used(DtmMethodArgument arg)
        {
            int ch = 5;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal; 
        }
        [DtmFunction("Abfrage, ob die Channel 7 angezeigt werden soll(bei Pa/Ff)")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        [UsedVariables("ChannelAvailable")]
        public Boolean Ch07Used(DtmMethodArgument arg)
        {
            int ch = 6;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal; 
        }
        [DtmFunction("Abfrage, ob die Channel 8 angezeigt werden soll(bei Pa/Ff)")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        [UsedVariables("ChannelAvailable")]
        public Boolean Ch08Used(DtmMethodArgument arg)
        {
            int ch = 7;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal;    
        }
        [DtmFunction("Abfrage, ob die Channel 9 angezeigt werden soll(bei Pa/Ff)")]
        [UsedVariables("ChannelAvailable")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        public Boolean Ch09Used(DtmMethodArgument arg)
        {
            int ch = 8;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal;      
        }
        [DtmFunction("Abfrage, ob die Channel 10 angezeigt werden soll(bei Pa/Ff)")]
        [UsedVariables("ChannelAvailable")]
        [UsedFunctions("IsPa,IsFf,IsChannelActiv")]
        public Boolean Ch10Used(DtmMethodArgument arg)
        {
            int ch = 9;
            bool bRetVal = false;

            if ((IsPa(arg) == true) || (IsFf(arg) == true))
                if (IsChannelActiv(arg.Variables.GetVariable("ChannelAvailable").ValueInt, ch))
                    bRetVal = true;
            return bRetVal;
        }
        #endregion
        #region RelayValueUsed
        /// <summary>
        /// Abfrage, ob der Relaisausgang angezeigt werden soll
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedFunctions("")]
        [UsedVariables("ApplicationTypeSel,SsSlaveOutput,VaporSlaveOutput,WeighScaleSumSlaveOutput")]
        [DtmFunction("Abfrage, ob der Relaisausgang angezeigt werden soll")]
        public Boolean RelayValueUsed(DtmMethodArgument arg) 
        {        // Kümmert sich bei der Tabellenanlage                      // MASS_FLOW || DENSITY || 0_POINT          ||     PROCESSVALUE           || Standardization || (SteamSlave && (SsSlaveOutput  == BSM_ON))           
            bool bRetVal = false;                                          //  VaporMeasurement || (VaporSlave  && (VaporSlaveOutput == BSM_ON))      || XRay            || WeighScaleSum && (WeighScale.Calculation == SUM) && (WeighScaleSumSlaveOutput==BSM_ON)
            // This follows the same rule as ProcessValueUsed, except that point level (3) and
            // standardization slave (8) are also always shown here.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 0: 
                case 1: 
                case 2: 
                case 3: 
                case 4: 
                case 5: 
                case 8:
                    bRetVal = true;
                    break;
                case 6:
                    if (arg.Variables.GetVariable("SsSlaveOutput").ValueInt == 1) bRetVal = true;             //  SsSlaveOutput == BSM_ON   
                    break;
                case 9:                                           //     VaporMeasurement || VaporSlave                    
                    if (arg.Variables.GetVariable("VaporSlaveOutput").ValueInt == 1) bRetVal = true;          //      VaporSlaveOutput == BSM_ON                
                    break;
                case 10:                                          //                            WeighS.&& Calc(SUM)    && (Slave == BSM_ON)    
                    if (arg.Variables.GetVariable("WeighScaleSumSlaveOutput").ValueInt == 1) bRetVal = true;  //  WeighScaleSumSlaveOutput == BSM_ON        
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region CurrentValueUsed
        /// <summary>
        /// Abfrage, ob der Stromausgang angezeigt werden soll
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Abfrage, ob der Stromausgang angezeigt werden soll")]
        [UsedFunctions("")]
        [UsedVariables("SubDeviceType,ApplicationTypeSel,SsSlaveOutput,XRaySlaveOutput,VaporSlaveOutput,WeighScaleSumSlaveOutput")]
        public Boolean CurrentValueUsed(DtmMethodArgument arg) //Kümmert sich bei der Tabellenanlage
        {                        // (BusType != HART) &&  ( (MASS_FLOW)     || DENSITY || 0_POINT || PROCESSVALUE || Standardization || (SteamSlave && (SsSlaveOutput == BSM_ON)) || 
            bool bRetVal = false;                                           //                      XRay (XRaySlave == BSM_ON) || VaporMeasurement || (VaporSlave == BSM_ON)    )     
            // The bus type is read from the SubDeviceType variable here, not from
            // arg.Context.DeviceTypeId as in DeviceMemoryWindowList.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
            // Only the three HART bus types can show the current output. Any other bus type falls
            // through with false, whatever the application is.
            switch (subDevId.BusType)
            {
                case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId.BusTypes.hart4L:
                case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId.BusTypes.hart2L1:
                case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId.BusTypes.hart2L2:
                    switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
                    {
                        case 0: 
                        case 1:
                        case 2: 
                        case 3: 
                        case 4:
                        case 5:
                        case 8:
                            bRetVal = true;
                            break;
                        case 6:
                            if (arg.Variables.GetVariable("SsSlaveOutput").ValueInt == 1)  bRetVal = true;             //  SsSlaveOutput == BSM_ON   
                            break;
                        // Unlike the relay output, the current output also covers application 7
                        // when XRaySlaveOutput is 1.
                        case 7:
                            if (arg.Variables.GetVariable("XRaySlaveOutput").ValueInt == 1)  bRetVal = true;
                            break;
                        case 9:
                            if (arg.Variables.GetVariable("VaporSlaveOutput").ValueInt == 1)  bRetVal = true;          //      VaporSlaveOutput == BSM_ON                
                            break;
                        case 10:
                            if (arg.Variables.GetVariable("WeighScaleSumSlaveOutput").ValueInt == 1)  bRetVal = true;  //  WeighScaleSumSlaveOutput == BSM_ON        
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region CurrentValueHartUsed
        /// <summary>
        /// Abfrage, ob der Stromausgang angezeigt werden soll (HART)
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Abfrage, ob der Stromausgang angezeigt werden soll (HART)")]
        [UsedVariables("")]
        [UsedFunctions("CurrentValueUsed,IsHart")]
        public Boolean CurrentValueHartUsed(DtmMethodArgument arg) 
        {
            bool bRetVal = false;
            if ((CurrentValueUsed(arg) == true) && (IsHart(arg) == true)) bRetVal = true; 
            return bRetVal;
        }
        #endregion

        #region IsAnalogInputFree
         /// <summary>
        /// Abfrage, ob der analoge Eingang schon verwendet ist
        /// </summary>
        /// <param name="mode">Der zu prüfende analoge Eingang</param>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn frei - false wenn belegt.</returns>
        [UsedVariables("InpProcessSpeed,InpFlow,InpMoist,OptMoistcomp,OptTempcomp")]
        [DtmFunction("Abfrage, ob der analoge Eingang schon verwendet ist")]
        [UsedFunctions("InpFlowMeterVisible")]
        public Boolean IsAnalogInputFree(enAnalogInput mode, DtmMethodArgument arg) //Kümmert sich parallel 
        {
            // This follows the same scheme as IsDigitalInputFree for the shared analog input.
            // Every other active analog source makes the input busy, and the mode being asked
            // about is ignored.
            bool bRetVal = true;    // gebe true(= frei) zurrück wenn kein anderer der Digitaleingänge und der Analogeingänge id verwendet
                                    // MasterId.PDS_MASTER_EXISTS || WeighSum.PDS_BSM_EXISTS || InpTemperatureVisible(=RtdModuleOrInternalSource) || InpTemperatureVisbleAndRtdModuleOrInternalSource
            if ((mode != enAnalogInput.inpAnalogBS) && (arg.Variables.GetVariable("InpProcessSpeed").ValueInt == 1)) bRetVal = false; //  (InpProcessSpeed == ANALOG_BS)
            // Flow only holds the input while the flow meter input is visible. A stale InpFlow = 1
            // in another application leaves the input free.
            if ((mode != enAnalogInput.inpAnalogFlow) && ((InpFlowMeterVisible(arg) == true) && (arg.Variables.GetVariable("InpFlow").ValueInt == 1))) bRetVal = false; //  (InpFlow == ANALOG)
            // Moisture only counts when the compensation option is on and the moisture source is
            // analog. Both values must equal 1.
            if ((mode != enAnalogInput.inpAnalogMoist) && ((arg.Variables.GetVariable("OptMoistcomp").ValueInt == 1) && (arg.Variables.GetVariable("InpMoist").ValueInt == 1))) bRetVal = false; //  (InpMoist == ANALO_MS_PDS)
            if ((mode != enAnalogInput.inpAnalogTC) && (arg.Variables.GetVariable("OptTempcomp").ValueInt == 1)) bRetVal = false;  //  (OptTempcomp == INT_TC_PDS) || (OptTempcomp == EXT_TC_PDS)
            return bRetVal;
        }
        #endregion
        #region ProcessSpeedPvConstVisible
        /// <summary>
        /// Nur bei Auswahl 'None (constant speed)' oder 'Digital input (line down contact)' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedFunctions("")]
        [DtmFunction(@"Nur bei Auswahl 'None (constant speed)' oder 'Digital input (line down contact)' anzeigen")]
        [UsedVariables("InpProcessSpeed")]
        public Boolean ProcessSpeedPvConstVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // This parameter is shown for InpProcessSpeed 0 and 3, and hidden for 1, 2 and any
            // other value.
            if (arg.Variables.GetVariable("InpProcessSpeed").ValueInt != 0 && arg.Variables.GetVariable("InpProcessSpeed").ValueInt != 3)
                bRetVal = false;
            return bRetVal;
        }

        #endregion
        #region ProcessSpeedAnalogInputVisible
        /// <summary>
        /// Nur bei Auswahl 'Analog input (4...20mA)' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedFunctions("")]
        [DtmFunction("Nur bei Auswahl 'Analog input (4...20mA)' anzeigen")]
        [UsedVariables("InpProcessSpeed")]
        public Boolean ProcessSpeedAnalogInputVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            if (arg.Variables.GetVariable("InpProcessSpeed").ValueInt != 1)
                bRetVal = false;
            return bRetVal;
        }

        #endregion
        #region ProcessSpeedDigitalInputVisible
        /// <summary>
        /// Nur bei Auswahl 'Digital input (Frequency input)' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedFunctions("")]
        [DtmFunction("Nur bei Auswahl 'Digital input (Frequency input)' anzeigen")]
        [UsedVariables("InpProcessSpeed")]
        public Boolean ProcessSpeedDigitalInputVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            if (arg.Variables.GetVariable("InpProcessSpeed").ValueInt != 2)
                bRetVal = false;
            return bRetVal;
        }
        #endregion
        #region ProcessSpeedStopModeVisible
        /// <summary>
        /// Nur bei Auswahl 'Digital input (line down contact)' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [DtmFunction("Nur bei Auswahl 'Digital input (line down contact)' anzeigen")]
        [UsedFunctions("")]
        [UsedVariables("InpProcessSpeed")]
        public Boolean ProcessSpeedStopModeVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            if (arg.Variables.GetVariable("InpProcessSpeed").ValueInt != 3)
                bRetVal = false;
            return bRetVal;
        }
        #endregion
        #region ProcessSpeedPvVisible
        /// <summary>
        /// Nur bei Auswahl 'Digital input (Frequency input)' oder 'Analog input (4...20mA)' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für Ausführung der Methode erforderlich sind</param>
        [UsedVariables("InpProcessSpeed")]
        [DtmFunction("Nur bei Auswahl 'Digital input (Frequency input)' oder 'Analog input (4...20mA)' anzeigen")]
        [UsedFunctions("")]
        public Boolean ProcessSpeedPvVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // This parameter is shown for the analog (1) and frequency (2) sources only.
            if (arg.Variables.GetVariable("InpProcessSpeed").ValueInt != 1 && 
                arg.Variables.GetVariable("InpProcessSpeed").ValueInt != 2)
                bRetVal = false;
            return bRetVal;
        }

        #endregion

        #region StandardizationEditable
        /// <summary>
        /// Seite 'Istwertkorrektur' nur bei bestimmten Anwendungen freigeben
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - Seite Freigeben - false Seite sperren.</returns>
        [DtmFunction("Seite 'Istwertkorrektur' nur bei bestimmten Anwendungen freigeben")]
        [UsedFunctions("")]
        [UsedVariables("ApplicationTypeSel,SsSlaveOutput")]
        public Boolean StandardizationVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
                // The page is open by default and for every application not listed. For
                // application 6 it depends on SsSlaveOutput being nonzero.
                switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
                {
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        bRetVal = false;
                        break;
                    case 6:
                        if(arg.Variables.GetVariable("SsSlaveOutput").ValueInt == 0)
                            bRetVal = false;
                        break;
                    default:
                        bRetVal = true;
                        break;
                }
            return bRetVal;
        }
        #endregion
        #region RelayTempVisible
        /// <summary>
        /// Nur bei Relais-Ausgang Auswahl Basic value 'Gauge Temperature' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [DtmFunction("Nur bei Relais-Ausgang Auswahl Basic value 'Gauge Temperature' anzeigen")]
        [UsedVariables("RelayValueSel")]
        [UsedFunctions("")]
        public Boolean RelayTempVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // Only RelayValueSel 1 shows the temperature parameters. The values from 2 upward
            // belong to RelayProcessValueVisible.
            if (arg.Variables.GetVariable("RelayValueSel").ValueInt != 1)
                bRetVal = false;
            return bRetVal;
        }
        #endregion
        #region RelayProcessValueVisible
        /// <summary>
        /// Nur bei Relais-Ausgang Auswahl Basic value 'Process value/Mass flow' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [UsedFunctions("")]
        [DtmFunction(@"Nur bei Relais-Ausgang Auswahl Basic value 'Process value/Mass flow' anzeigen")]
        [UsedVariables("RelayValueSel,ApplicationTypeSel")]
        public Boolean RelayProcessValueVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 3:
                case 8:
                    bRetVal = false;
                    break;
                default:
                    break;
            }
            // The application switch above only sets false. This check can also only set false, so
            // point level (3), standardization slave (8) and RelayValueSel below 2 each hide the
            // parameter on their own.
            if (arg.Variables.GetVariable("RelayValueSel").ValueInt < 2)
                bRetVal = false;
            return bRetVal;
        }
        #endregion
        #region RelayModeSelVisible
        /// <summary>
        /// Nur bei Relais-Ausgang Auswahl Basic value 'Process value/Mass flow' anzeigen
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [UsedVariables("RelayValueSel,ApplicationTypeSel")]
        [UsedFunctions("")]
        [DtmFunction("Nur bei Relais-Ausgang Auswahl Basic value 'Process value/Mass flow' anzeigen")]
        public Boolean RelayModeSelVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // The same rules as RelayProcessValueVisible apply here, checked in the opposite
            // order. Because both steps only clear the flag, the order does not change the result.
            if (arg.Variables.GetVariable("RelayValueSel").ValueInt < 2)
                bRetVal = false;
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 3:
                case 8:
                    bRetVal = false;
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region RelayModeSelPointLevelVisible
        /// <summary>
        /// Nur bei Relais-Ausgang Auswahl Basic value 'Process value/Mass flow' anzeigen, dieser Parameter gilt nur bei PointLevel u. Standardization Slave
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [UsedFunctions("")]
        [DtmFunction("Nur bei Relais-Ausgang Auswahl Basic value 'Process value/Mass flow' anzeigen, dieser Parameter gilt nur bei PointLevel u. Standardization Slave")]
        [UsedVariables("ApplicationTypeSel")]
        public Boolean RelayModeSelPointLevelVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // This is the complement of RelayValueSelVisible. It is shown only for point level (3)
            // and standardization slave (8).
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 3:
                    break;
                case 8:
                    break;
                default:
                    bRetVal = false;
                    break;
            }
            return bRetVal;
        }
        #endregion

        #region RelayValueSelVisible
        /// <summary>
        /// Bei der Anwendung Pointlevel und Istwertkorrektur entfällt die Bezugsgröße
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
        [DtmFunction("Bei der Anwendung Pointlevel und Istwertkorrektur entfällt die Bezugsgröße")]
        [UsedFunctions("")]
        [UsedVariables("ApplicationTypeSel")]
        public Boolean RelayValueSelVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // Point level and standardization slave have no reference value to choose.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 3:
                case 8:
                    bRetVal = false;
                    break;
                default:
                    break;
            }
            return bRetVal;
        }
        #endregion
        #region FlowAnalogInputVisible
        /// <summary>
        /// Anzeigen, wenn bei MassFlow-Anwendung der gewählte Eingang auf 'Analog Input' steht
        /// </summary>
        /// <param name="arg">Durch den FDT-Container bereitgestellte Informationen, die für die Ausführung der Methode erforderlich sind</param>
        /// <returns>
        /// true - wenn anzeigen - false wenn nicht anzeigen.</returns>
       [UsedFunctions("")]
       [DtmFunction("Anzeigen, wenn bei MassFlow-Anwendung der gewählte Eingang auf 'Analog Input' steht")]
       [UsedVariables("InpFlow")]
        public Boolean FlowAnalogInputVisible(DtmMethodArgument arg)
        {
            bool bRetVal = true;
            // Shown only when InpFlow is 1. Value 1 is the same analog flow source that
            // IsAnalogInputFree reserves.
            if (arg.Variables.GetVariable("InpFlow").ValueInt != 1)
                bRetVal = false;
            return bRetVal;
        }
        #endregion
    }
}
