/*
 * Maps device state to the file name of a help picture for configuration pages. Each public method
 * marked with DtmFunctionAttribute reads a few instance variables and, where needed, the DTM
 * context or a picture-type string. It then picks a name through nested switches, starting from a
 * default that unmatched cases keep. Some generators share work: thin wrappers call one worker
 * with a fixed argument, and the Plics generator sends each platform and measuring type to a
 * private helper. The class has no fields, so nothing is carried from one call to the next.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Holds only static generators and private helpers and no fields, so calls do not depend on
    /// each other and may be made in any order.
    /// </summary>
    public class PagePictureFiles
    {
        #region BAR

        #region Bar80
         //'ApplicationSettingsBar80_Picture
        [DtmFunctionAttribute("PictureGeneratorAdjBar80")]
        public static string PictureGeneratorAdjBar80(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // This value is kept when instData is null or the active application has no case in
            // the chosen branch.
            String strPictureName = "PgBr_ADJ_5xx8x_Onlinehelp-1.png";

            // One argument bundle wrapping instData and context is built up front and passed to
            // each P3BarFunctions query that follows, so every query sees the same inputs.
            DtmMethodArgument dtmArguments = new DtmMethodArgument(instData, context, null);
            P3BarFunctions p3BarFunctions = new P3BarFunctions();
            // The && short-circuits. With instData null, IsElDif is never called and isElDif is
            // false.
            bool isElDif = (instData != null) && p3BarFunctions.IsElDif(dtmArguments);
            bool isDif = p3BarFunctions.IsDif(dtmArguments);
            // Master and slave types are read from their raw variables and passed through
            // PictureSensorType before any branch is chosen. They fall back to 0 when instData is
            // null, but every use sits inside the null check further down, so that fallback never
            // decides a picture.
            int sensorTypeMaster = (instData != null) ? p3BarFunctions.PictureSensorType(dtmArguments, instData.GetVariable("SensorSystemInfoMaster_Type").ValueInt) : 0;
            int sensorTypeSlave = (instData != null) ? p3BarFunctions.PictureSensorType(dtmArguments, instData.GetVariable("SensorSystemInfoSlave_Type").ValueInt) : 0;

            if (instData != null)
            {

                // Differential devices use one fixed picture per application. Only
                // non-differential devices look at the sensor types below.
                if (isDif)
                {
                    // Only applications 1 to 5 have differential pictures. Application 0,
                    // application 6 and any other value keep the online-help default, because this
                    // switch has no default branch.
                    switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 1: //'Differential_Pressure'
                            {
                                // Application 1 yields this same DIFF name in the non-differential
                                // branch as well.
                                strPictureName = "PgBr_ADJ_DIFF_8xx8x.png";
                                break;
                            }
                        case 2: //'Level_Pressure'
                            {
                                // For differential devices, level, density and interface each get
                                // a fixed _4 picture. The other numbered variants appear only in
                                // the non-differential branch.
                                strPictureName = "PgBr_ADJ_Level_4_5xx8x.png";
                                break;
                            }
                        case 3: //'Density_Pressure'	
                            {
                                strPictureName = "PgBR_ADJ_Density_4_5xx8x.png";
                                break;
                            }
                        case 4: //'Interface_Pressure'
                            {
                                strPictureName = "PgBR_ADJ_Interface_4_5xx8x.png";
                                break;
                            }
                        case 5: //'APP_FLOW'
                            {
                                strPictureName = "PgBr_ADJ_FLOW_5xx8x.png";
                                break;
                            }
                    }
                }
                else
                {
                    // The non-differential branch maps applications 0 to 6. Application 2 reads
                    // isElDif and both sensor types, 3 and 4 read only the sensor types, and 5
                    // reads only isElDif. Any value outside 0 to 6 keeps the default.
                    switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 0: //'Level_Pressure'
                            {
                                strPictureName = "PgBr_ADJ_ZS_5xx8x.png";
                                break;
                            }
                        case 1: //'Differential_Pressure'
                            {
                                strPictureName = "PgBr_ADJ_DIFF_8xx8x.png";
                                break;
                            }
                        case 2: //'Level_Pressure_El_Diff'
                            {
                                // With isElDif false the slave type is not looked at. Only the
                                // master type decides between the MM and Level_5 pictures.
                                if (isElDif)
                                {
                                    // A picture is chosen per combination of master and slave
                                    // sensor type. Mixed combinations, where exactly one of the
                                    // two is 0, share one picture regardless of which side is 0.
                                    if (sensorTypeMaster == 0)
                                    {
                                        // Worked example: master 0 and slave 0 give Level_6,
                                        // master 0 with a non-zero slave gives Level_2, a non-zero
                                        // master with slave 0 also gives Level_2, and both
                                        // non-zero give Level_7.
                                        if (sensorTypeSlave == 0)
                                            strPictureName = "PgBr_ADJ_Level_6_5xx8x.png";
                                        else
                                            strPictureName = "PgBR_ADJ_Level_2_5xx8x.png";
                                    }
                                    else
                                    {
                                        if (sensorTypeSlave == 0)
                                            strPictureName = "PgBR_ADJ_Level_2_5xx8x.png";
                                        else
                                            strPictureName = "PgBR_ADJ_Level_7_5xx8x.png";
                                    }
                                }
                                else
                                {
                                    // Example: master 0 gives PgBr_ADJ_MM_5xx8x.png and any
                                    // non-zero master gives PgBR_ADJ_Level_5_5xx8x.png, whatever
                                    // the slave type is.
                                    if (sensorTypeMaster == 0)
                                        strPictureName = "PgBr_ADJ_MM_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_ADJ_Level_5_5xx8x.png";
                                }
                                break;

                            }
                        // Density does not read isElDif, so devices with and without electronic
                        // differential get the same picture for the same pair of sensor types.
                        case 3: //'Density_Pressure'	
                            {
                                // The same symmetric rule as the level case applies here: mixed
                                // master/slave types map to the _2 picture.
                                if (sensorTypeMaster == 0)
                                {
                                    // Worked example: both types 0 give Density_1, exactly one of
                                    // them 0 gives Density_2, and both non-zero give Density_3.
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_ADJ_Density_1_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_ADJ_Density_2_5xx8x.png";
                                }
                                else
                                {
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_ADJ_Density_2_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_ADJ_Density_3_5xx8x.png";
                                }
                                break;
                            }
                        case 4: //'Interface_Pressure'
                            {
                                // In the interface case, mixed sensor types share the _3 picture,
                                // and the picture with both non-zero is _2.
                                if (sensorTypeMaster == 0)
                                {
                                    // Like density, interface ignores isElDif. Only the sensor
                                    // type pair matters, and both types 0 give Interface_1.
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_ADJ_Interface_1_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_ADJ_Interface_3_5xx8x.png";
                                }
                                else
                                {
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_ADJ_Interface_3_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_ADJ_Interface_2_5xx8x.png";
                                }
                                break;
                            }
                        // Apart from application 2, flow is the only case in this branch that
                        // reads isElDif. The sensor types play no part here.
                        case 5: //'FLOW_PRESSURE'
                            {
                                // Electronic differential flow has its own picture. All other flow
                                // setups use the generic flow picture.
                                if (isElDif)
                                {
                                    strPictureName = "PgBr_ADJ_FLOWEL_5xx8x.png";
                                }
                                else
                                {
                                    strPictureName = "PgBr_Adj_5xx8x_Durchfluss.png";
                                }
                                break;
                            }
                        // Application 6 is mapped only here. On a differential device it falls to
                        // the online-help default, since the differential switch stops at 5.
                        case 6:  //'LevelDensityCompensated_Pressure'
                            {
                                strPictureName = "PgBR_ADJ_Level_DensityCompensated_5xx8x.png";
                                break;
                            }
                    }
                }
            }
            // No branch returns early. Every path, including null instData, ends here with either
            // the default or the last assignment made.
            return strPictureName;
        }
        #endregion

        #region P3Flex

        /// <summary>
        /// The wrapper only fixes the branch. The medium check and all variable reads happen in
        /// PictureGeneratorAdjFlexP3, so null instData still gives the storage-tank default.
        /// </summary>
        [DtmFunctionAttribute("PictureGeneratorAdjFlexP3Level")]
        public static string PictureGeneratorAdjFlexP3Level(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // The picture type passed in by the caller is replaced, so the page always selects the
            // Level branch.
            return PictureGeneratorAdjFlexP3(instData, context, "Level");
        }

        /// <summary>
        /// With MediumType 1 this wrapper still returns the silo picture, because the worker checks
        /// the medium before it looks at the Interface branch.
        /// </summary>
        [DtmFunctionAttribute("PictureGeneratorAdjFlexP3Interface")]
        public static string PictureGeneratorAdjFlexP3Interface(InstanceVariables instData, DtmContext context, String pictureType)
        {
            return PictureGeneratorAdjFlexP3(instData, context, "Interface");
        }

        [DtmFunctionAttribute("PictureGeneratorAdjFlexP3")]
        public static string PictureGeneratorAdjFlexP3(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // The storage-tank name is the default and also the explicit result for applications 0
            // and 4 in the Level branch. Null instData and unmatched cases therefore give the
            // caller the same name.
            String strPictureName = "PgFX_ADJ_3x08x_Lagertank.png";

            // The argument bundle and helper object are used only by the coax probe checks in the
            // Level branch.
            DtmMethodArgument dtmArguments = new DtmMethodArgument(instData, context, null);
            P3PulsFlexFunctions p3PulsFlexFunctions = new P3PulsFlexFunctions();

            if (instData != null)
            {
                // Medium type 1 returns before pictureType is examined. Level, Interface and
                // Assistant therefore all get the silo picture, and only the _Assi suffix differs.
                if (instData.GetVariable("MediumType").ValueInt == 1)
                {
                    // The comparison is exact and case-sensitive, so any other text, including
                    // null or a lowercase spelling, gets the non-assistant silo picture.
                    if (pictureType == "Assistant")
                        strPictureName = "PgFX_ADJ_3x08x_Silo_Assi.png";
                    else
                        strPictureName = "PgFX_ADJ_3x08x_Silo.png";
                    return strPictureName;
                }

                // Any pictureType other than these three, as well as unlisted application values,
                // keeps the storage tank default.
                switch (pictureType)
                {
                    case "Level":
                        // In the Level branch, applications 0 to 4 are mapped. Any other value
                        // keeps the storage-tank default.
                        switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                        {
                            case 0:
                            case 4:
                                strPictureName = "PgFX_ADJ_3x08x_Lagertank.png";
                                break;
                            case 1:
                                // Coax probes show the tank picture even in a bypass, because the
                                // coax probe brings its own tube. Only other probe types get the
                                // bypass picture.
                                if (p3PulsFlexFunctions.ProbeTypeCoax(dtmArguments) || p3PulsFlexFunctions.ProbeTypeCoaxRef(dtmArguments))
                                    strPictureName = "PgFX_ADJ_3x08x_Lagertank.png";
                                else
                                    strPictureName = "PgFX_ADJ_3x08x_Bypass.png";
                                break;
                            // Application 2 does not check the probe type. A gas phase value of 0
                            // gives AbgleichTrennschicht, and any non-zero value gives
                            // Trennschicht_Gas.
                            case 2:
                                if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                    strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht.png";
                                else
                                    strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Gas.png";
                                break;
                            // Application 3 combines both checks. Coax probes get the same two
                            // names as application 2, and other probes get the matching _Bypass
                            // names, for example Trennschicht_Bypass_Gas when a gas phase is set.
                            case 3:
                                if (p3PulsFlexFunctions.ProbeTypeCoax(dtmArguments) || p3PulsFlexFunctions.ProbeTypeCoaxRef(dtmArguments))
                                {
                                    if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                        strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht.png";
                                    else
                                        strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Gas.png";
                                }
                                else
                                {
                                    if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                        strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht_Bypass.png";
                                    else
                                        strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Bypass_Gas.png";
                                }
                                break;
                        }
                        break;

                    // The Interface branch maps only applications 2 and 3. Applications 0, 1, 4
                    // and any other value keep the storage-tank default.
                    case "Interface":
                        switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                        {
                            case 2:
                                // For application 2 the no-gas name matches the Level branch, but
                                // the gas name here is AbgleichTrennschicht_Gas rather than
                                // Trennschicht_Gas.
                                if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                    strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht.png";
                                else
                                    strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht_Gas.png";
                                break;
                            // Unlike the Level branch, application 3 here does not check the probe
                            // type, so coax probes also get the _Bypass names.
                            case 3:
                                if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                    strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht_Bypass.png";
                                else
                                    strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht_Bypass_Gas.png";
                                break;
                        }
                        break;

                    // Every Assistant name carries the _Assi suffix. Application 1 does not check
                    // the probe type here, so coax probes get the bypass assistant picture, unlike
                    // in the Level branch.
                    case "Assistant":  //_Assi
                        switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                        {
                            case 0:
                            case 4:
                                strPictureName = "PgFX_ADJ_3x08x_Lagertank_Assi.png";
                                break;
                            case 1:
                                strPictureName = "PgFX_ADJ_3x08x_Bypass_Assi.png";
                                break;
                            case 2:
                                if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                    strPictureName = "PgFX_ADJ_3x08x_AbgleichTrennschicht_Assi.png";
                                else
                                {
                                    // With a gas phase present, a CommonAdjustment value of 0
                                    // selects the "not identical" variant of the assistant
                                    // picture.
                                    if (instData.GetVariable("CommonAdjustment_CommonAdjustment").ValueInt == 0)
                                        strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Gas_Assi_NichtIdentisch.png";
                                    else
                                        strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Gas_Assi.png";
                                }
                                break;
                            // Application 3 follows application 2 with bypass names. No gas phase
                            // gives Trennschicht_Bypass_Assi, and with a gas phase a
                            // CommonAdjustment of 0 picks the NichtIdentisch variant.
                            case 3:
                                if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                    strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Bypass_Assi.png";
                                else
                                {
                                    if (instData.GetVariable("CommonAdjustment_CommonAdjustment").ValueInt == 0)
                                        strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Bypass_Gas_Assi_NichtIdentisch.png";
                                    else
                                        strPictureName = "PgFX_ADJ_3x08x_Trennschicht_Bypass_Gas_Assi.png";
                                }
                                break;
                        }
                        break;
                }
            }
            return strPictureName;
        }
        #endregion
        #region FMCW

        [DtmFunctionAttribute("PictureGeneratorAdjFmcw")]
        public static string PictureGeneratorAdjFmcw(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // The default matches the non-assistant result. The null check therefore only matters
            // for the assistant suffix.
            String strPictureName = "PgPS_ADJ_1x169.png";

            if (instData != null)
            {
                // C# string equality handles a null pictureType without throwing and treats it as
                // not Assistant.
                if (pictureType == "Assistant")
                    strPictureName = "PgPS_ADJ_1x169_Assi.png";
                else
                    strPictureName = "PgPS_ADJ_1x169.png";
            }
            return strPictureName;
        }
        #endregion

        #region METs
        /// <summary>
        /// Gets the ADJ picture for METs pressure sensor.
        /// </summary>
        /// <param name="instData">The inst data.</param>
        /// <returns>picture name</returns>
        [DtmFunctionAttribute("PictureGeneratorAdjustmentPressureSensor")]
        public static string PictureGeneratorAdjustmentPressureSensor(InstanceVariables instData, DtmContext context)
        {
            // A differential device with an application other than 0 to 2 keeps this 5xxxx default
            // rather than an 8xxxx picture, because the inner switch has no default branch.
            String strPictureName = "PgBr_ADJ_MM_5xxxx.png";

            // The measuring type comes from the device type id, not from instance data. Only
            // differential devices branch on application 0–2.
            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            ZalvarenSubDeviceId.MeasuringTypes measType = zalvarenSubDeviceId.MeasType;
            switch (measType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    {
                        // Both branches read instData without a null check, so this method needs a
                        // non-null instData, unlike the Bar80 generators.
                        switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
                        {
                            case 0:
                                // Example: a differential device with application 1 gives
                                // PgBr_ADJ_DIFF_8xxxx.png, and application 2 gives the FLOW
                                // picture.
                                strPictureName = "PgBr_ADJ_MM_8xxxx.png";
                                break;
                            case 1:
                                strPictureName = "PgBr_ADJ_DIFF_8xxxx.png";
                                break;
                            case 2:
                                strPictureName = "PgBr_ADJ_FLOW_8xxxx.png";
                                break;
                        }
                        break;
                    }
                default:
                    {
                        // On any measuring type other than barDif, application 0 picks a picture
                        // by device number. Any non-zero application gives the ZS picture,
                        // whatever the device.
                        if (instData.GetVariable("ApplicationTypeSel").ValueInt == 0)
                        {
                            // Device numbers are compared as strings. "066" would not match "66".
                            if (zalvarenSubDeviceId.DeviceTypeNo == "150")
                                strPictureName = "PgBr_ADJ_MM_5x15x.png";
                            else if (zalvarenSubDeviceId.DeviceTypeNo == "66" || zalvarenSubDeviceId.DeviceTypeNo == "67")
                                strPictureName = "PgBr_ADJ_MM_5x066.png";
                            else
                                strPictureName = "PgBr_ADJ_MM_5xxxx.png";
                        }
                        else
                            strPictureName = "PgBr_ADJ_ZS_5xxxx.png";

                        break;
                    }
            }
            return strPictureName;
        }
        #endregion
        #endregion

        #region Applic

        #region Bar80

        //'ApplicationSettingsBar80_Picture
        [DtmFunctionAttribute("PictureGeneratorApplicBar80")]
        public static string PictureGeneratorApplicBar80(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // Mirrors PictureGeneratorAdjBar80, with the same variables, the same isDif split and
            // the same application numbers. The names are APP names, the numbering differs in
            // places, and application 0 adds an Assistant check.
            String strPictureName = "PgBr_APP_5xx8x_Onlinehelp-1.png";

            DtmMethodArgument dtmArguments = new DtmMethodArgument(instData, context, null);
            P3BarFunctions p3BarFunctions = new P3BarFunctions();
            // As in the adjustment generator, isElDif is false and both sensor types are 0 when
            // instData is null. None of them is used outside the null check.
            bool isElDif = (instData != null) && p3BarFunctions.IsElDif(dtmArguments);
            bool isDif = p3BarFunctions.IsDif(dtmArguments);
            int sensorTypeMaster = (instData != null) ? p3BarFunctions.PictureSensorType(dtmArguments, instData.GetVariable("SensorSystemInfoMaster_Type").ValueInt) : 0;
            int sensorTypeSlave = (instData != null) ? p3BarFunctions.PictureSensorType(dtmArguments, instData.GetVariable("SensorSystemInfoSlave_Type").ValueInt) : 0;

            if (instData != null)
            {
                // Differential devices never look at pictureType. Only non-differential
                // application 0 does.
                if (isDif)
                {
                    // Applications 1 to 5 map to fixed names. Application 0, application 6 and
                    // other values keep the online-help default.
                    switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 1: //'Differential_Pressure'
                            {
                                strPictureName = "PgBr_APP_DIFF_8xxxx.png";
                                break;
                            }
                        case 2: //'Level_Pressure'
                            {
                                strPictureName = "PgBr_APP_LEVEL_8xxxx.png";
                                break;
                            }
                        case 3: //'Density_Pressure'	
                            {
                                strPictureName = "PgBR_APP_Density_4_5xx8x.png";
                                break;
                            }
                        case 4: //'Interface_Pressure'
                            {
                                strPictureName = "PgBR_APP_Interface_4_5xx8x.png";
                                break;
                            }
                        case 5: //'APP_FLOW'
                            {
                                strPictureName = "PgBr_APP_FLOW_8xxxxx.png";
                                break;
                            }
                    }
                }
                else
                {
                    switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 0: //'Level_Pressure'
                            {
                                // The two names differ in letter case as well as suffix: PgBR with
                                // 5xx8x for the assistant, and PgBr with 5xxxxx otherwise. Both
                                // strings must match the files exactly.
                                if (pictureType == "Assistant")
                                    strPictureName = "PgBR_APP_ZS_5xx8x.png";
                                else
                                    strPictureName = "PgBr_APP_ZS_5xxxxx.png";
                                break;
                            }
                        case 1: //'Differential_Pressure'
                            {
                                // Unlike the adjustment generator, non-differential application 1
                                // gets the DIFFEL name here, not the DIFF picture used on
                                // differential devices.
                                strPictureName = "PgBr_APP_DIFFEL_5xx8x.png";
                                break;
                            }
                        case 2: //'Level_Pressure_El_Diff'
                            {
                                // Same shape as the adjustment level case but with different
                                // numbers: both 0 give Level_3, exactly one 0 gives Level_2, and
                                // both non-zero give Level_6.
                                if (isElDif)
                                {
                                    if (sensorTypeMaster == 0)
                                    {
                                        if (sensorTypeSlave == 0)
                                            strPictureName = "PgBR_APP_Level_3_5xx8x.png";
                                        else
                                            strPictureName = "PgBR_APP_Level_2_5xx8x.png";
                                    }
                                    else
                                    {
                                        if (sensorTypeSlave == 0)
                                            strPictureName = "PgBR_APP_Level_2_5xx8x.png";
                                        else

                                            strPictureName = "PgBR_APP_Level_6_5xx8x.png";
                                    }
                                }
                                else
                                {
                                    // Without electronic differential only the master type counts.
                                    // Master 0 gives PgBr_APP_Level_5xxxxx.png, and any other
                                    // value gives PgBR_APP_Level_5x066.png, the name
                                    // pictureNameBarP2 uses for devices 66 and 67.
                                    if (sensorTypeMaster == 0)
                                        strPictureName = "PgBr_APP_Level_5xxxxx.png";
                                    else
                                        strPictureName = "PgBR_APP_Level_5x066.png";
                                }
                                break;
                            }
                        case 3: //'Density_Pressure'	
                            {
                                // Density and interface use the same sensor-type pairs as the
                                // adjustment generator, with APP names. For density, exactly one
                                // type 0 gives _2. For interface, it gives _3.
                                if (sensorTypeMaster == 0)
                                {
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_APP_Density_1_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_APP_Density_2_5xx8x.png";
                                }
                                else
                                {
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_APP_Density_2_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_APP_Density_3_5xx8x.png";
                                }
                                break;
                            }
                        case 4: //'Interface_Pressure'
                            {
                                if (sensorTypeMaster == 0)
                                {
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_APP_Interface_1_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_APP_Interface_3_5xx8x.png";
                                }
                                else
                                {
                                    if (sensorTypeSlave == 0)
                                        strPictureName = "PgBR_APP_Interface_3_5xx8x.png";
                                    else
                                        strPictureName = "PgBR_APP_Interface_2_5xx8x.png";
                                }
                                break;
                            }
                        case 5: //'FLOW_PRESSURE'
                            {
                                // Flow splits on isElDif exactly as in the adjustment generator.
                                // Only the file names change from ADJ to APP.
                                if (isElDif)
                                {
                                    strPictureName = "PgBr_APP_FLOWEL_5xx8x.png";
                                }
                                else
                                {
                                    strPictureName = "PgBr_APP_5xx8x_Durchfluss.png";
                                }
                                break;
                            }
                        case 6:  //'LevelDensityCompensated_Pressure'
                            {
                                // The application 6 name here has no device suffix, unlike its
                                // counterpart in the adjustment generator.
                                strPictureName = "PgBR_APP_Level_DensityCompensated.png";
                                break;
                            }
                    }
                }
            }
            return strPictureName;
        }
        #endregion

        #region FMCW

        [DtmFunctionAttribute("PictureGeneratorApplicFmcw")]
        public static string PictureGeneratorApplicFmcw(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // leer.bmp is returned only when instData is null. With instData present, the name
            // always gets the FMCW prefix, because the default branch also sets a key.
            String strPictureName = "leer.bmp";
            // The key holds the tail of the name including its extension, so the concatenation
            // after the switch adds no extension of its own.
            String strKey = "";

            //'ApplicationSettings_Picture
            if (instData != null)
            {
                // Values 0 to 5 are named. The default branch turns every other value, negatives
                // included, into NichtBekannt_sol.png instead of leaving the key empty.
                switch (instData.GetVariable("Application_ApplicationTypeSolids").ValueInt)
                {
                    case 0: //'Silo'
                        {
                            strKey = "Silo.png";
                            break;
                        }
                    case 1: //'Bunker'
                        {
                            strKey = "Bunker.png";
                            break;
                        }
                    case 2: //'Bunker_ScheltelleBefuellung'
                        {
                            strKey = "BunkerSchnelleBefuellung.png";
                            break;
                        }
                    case 3: //'Bulk_solids'
                        {
                            strKey = "ProfilerfassungSchuettguthalden.png";
                            break;
                        }
                    case 4: //'Crusher'
                        {
                            strKey = "Brecher.png";
                            break;
                        }
                    case 5: //'Demonstration_Test'
                        {
                            // Demonstration test is the only solids application with an assistant
                            // variant. For example, it gives
                            // PgPs_APP_1x169_DemonstrationTest_Assi.png.
                            if (pictureType == "Assistant")
                                strKey = "DemonstrationTest_Assi.png";
                            else
                                strKey = "DemonstrationTest.png";
                            break;
                        }
                    default:
                        {
                            strKey = "NichtBekannt_sol.png";
                            break;
                        }
                }
                // Every solids application, including unknown values, is prefixed with the FMCW
                // device key. For example, a Bunker gives PgPs_APP_1x169_Bunker.png.
                strPictureName = "PgPs_APP_1x169_" + strKey;
            }
            return strPictureName;
        }
        #endregion

        #region Plics

        [DtmFunctionAttribute("PictureGeneratorApplicPlics")]
        public static string PictureGeneratorApplicPlics(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // The device type id from the context is parsed once. Its Plattform and MeasType drive
            // the dispatch below.
            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            String strKeyDir = "PS";
            // leer.bmp is returned when instData is null. On P3 it is also returned for measuring
            // types that call no helper or are not listed.
            String strPictureName = "leer.bmp";

            if (instData != null)
            {
                // The directory key is taken from a second parse of the device type id. strKeyDir
                // itself does not take part in any returned name.
                strKeyDir = new ZalvarenSubDeviceId(context.DeviceTypeId).TypePictureNameKey;

                // The selector variable depends on the platform: MediumType on P3 and
                // ApplicationTypeSel elsewhere. Each helper interprets the value through its own
                // table.
                InstanceVariable applicationTypeSel;
                // P3 devices select by MediumType, while other platforms select by
                // ApplicationTypeSel. For pressure, capacitive and sonic on P3, the result stays
                // leer.bmp.
                if (zalvarenSubDeviceId.Plattform == "P3")
                {
                    applicationTypeSel = instData.GetVariable("MediumType");                   
                    // On P3 only flex and puls call a helper. Every other measuring type, listed
                    // or not, leaves leer.bmp.
                    switch (zalvarenSubDeviceId.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.barDif: break;
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel: break;
                        case ZalvarenSubDeviceId.MeasuringTypes.barAbs: break;
                        case ZalvarenSubDeviceId.MeasuringTypes.cap: break;
                        // pictureNameFlexP3 returns an empty string for unmapped values, and that
                        // empty string replaces leer.bmp as the result.
                        case ZalvarenSubDeviceId.MeasuringTypes.flex: { strPictureName = pictureNameFlexP3(instData, context, applicationTypeSel.ValueInt, pictureType); break; }
                        case ZalvarenSubDeviceId.MeasuringTypes.puls: { strPictureName = pictureNamePulsP3(instData, context, applicationTypeSel.ValueInt); break; }
                        case ZalvarenSubDeviceId.MeasuringTypes.son: break;
                    }
                }
                else
                {
                    applicationTypeSel = instData.GetVariable("ApplicationTypeSel");
                    // Outside P3 each listed measuring type calls a helper. Relative and absolute
                    // pressure share pictureNameBarP2, which also takes the parsed id for its
                    // device-number checks. Unlisted types keep leer.bmp.
                    switch (zalvarenSubDeviceId.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.barDif: { strPictureName = pictureNameDifP2(applicationTypeSel.ValueInt); break; }
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                        case ZalvarenSubDeviceId.MeasuringTypes.barAbs: { strPictureName = pictureNameBarP2(applicationTypeSel.ValueInt, zalvarenSubDeviceId); break; }
                        // The capacitive helper ignores the application selector and receives
                        // CalSensorTypeSel instead.
                        case ZalvarenSubDeviceId.MeasuringTypes.cap: { strPictureName = pictureNameCalP2(instData.GetVariable("CalSensorTypeSel").ValueInt); break; }
                        case ZalvarenSubDeviceId.MeasuringTypes.flex: { strPictureName = pictureNameFlexP2(applicationTypeSel.ValueInt); break; }
                        case ZalvarenSubDeviceId.MeasuringTypes.puls: { strPictureName = pictureNamePulsP2(instData, applicationTypeSel.ValueInt); break; }
                        case ZalvarenSubDeviceId.MeasuringTypes.son: { strPictureName = pictureNameSonP2(instData, applicationTypeSel.ValueInt); break; }
                    }
                }
            }
            return strPictureName;
        }

        /// <summary>
        /// Builds PgPs_APP_1x06x_ followed by a vessel key and .png. Application 0 reads
        /// VesselSolidSel and application 1 reads VesselLiquidSel, and the two ifs cannot both
        /// match.
        /// </summary>
        private static String pictureNamePulsP2(InstanceVariables instData, int applicationTypeSel)
        {
            // Application values other than 0 and 1 leave the key empty, which yields
            // PgPs_APP_1x06x_.png.
            String strKey = "";
            //Silo
            if (applicationTypeSel == 0)
            {
                // Only 1 and 2 are named. 0 and every other value give NichtBekannt_sol.
                switch (instData.GetVariable("VesselSolidSel").ValueInt)
                {
                    case 1:
                        strKey = "Silo";
                        break;
                    case 2:
                        strKey = "Bunker";
                        break;
                    default:
                        strKey = "NichtBekannt_sol";
                        break;
                }
            }
            //Tank
            if (applicationTypeSel == 1)
            {
                // Values 1 to 5 are named, while 0, 6 and others give NichtBekannt_liq. Example: a
                // value of 3 gives PgPs_APP_1x06x_Bypass.png.
                switch (instData.GetVariable("VesselLiquidSel").ValueInt)
                {
                    case 1:
                        strKey = "Lagertank";
                        break;
                    case 2:
                        strKey = "Standrohr";
                        break;
                    case 3:
                        strKey = "Bypass";
                        break;
                    case 4:
                        strKey = "Ruehrwerk";
                        break;
                    case 5:
                        strKey = "Reaktion";
                        break;
                    default:
                        strKey = "NichtBekannt_liq";
                        break;
                }                
            }
            // For example, solids in vessel 2 give PgPs_APP_1x06x_Bunker.png.
            return "PgPs_APP_1x06x_" + strKey + ".png";;
        }

        /// <summary>
        /// Same structure as pictureNamePulsP2, but with the prefix PgSn_APP_2x06x_ and a different
        /// liquid table: values 4 and 5 use longer keys, and value 6 is also named.
        /// </summary>
        private static String pictureNameSonP2(InstanceVariables instData, int applicationTypeSel)
        {
            // An application other than 0 or 1 leaves the key empty, giving PgSn_APP_2x06x_.png.
            String strKey = "";
            //Silo
            if (applicationTypeSel == 0)
            {
                switch (instData.GetVariable("VesselSolidSel").ValueInt)
                {
                    case 1:
                        strKey = "Silo";
                        break;
                    case 2:
                        strKey = "Bunker";
                        break;
                    default:
                        strKey = "NichtBekannt_sol";
                        break;
                }
            }
            //Tank
            if (applicationTypeSel == 1)
            {
                switch (instData.GetVariable("VesselLiquidSel").ValueInt)
                {
                    case 1:
                        strKey = "Lagertank";
                        break;
                    case 2:
                        strKey = "Standrohr";
                        break;
                    case 3:
                        strKey = "Bypass";
                        break;
                    case 4:
                        strKey = "Ruehrwerksbehaelter";
                        break;
                    case 5:
                        strKey = "Reaktionsbehaelter";
                        break;
                    // Value 6 is named only in this sonic table. The pulse helper treats 6 as
                    // unknown.
                    case 6:
                        strKey = "Offener_Behaelter";
                        break;
                    default:
                        strKey = "NichtBekannt_liq";
                        break;
                }               
            }
            return "PgSn_APP_2x06x_" + strKey + ".png";;
        }

        /// <summary>
        /// An unknown application returns an empty string rather than a fallback picture.
        /// </summary>
        private static String pictureNameDifP2(int applicationTypeSel)
        {
            // Here the key holds the complete file name, not a tail, and it stays empty for
            // unmapped values.
            String strKey = "";
            // Example: 1 gives PgDF_APP_8x06x_Filter.png. 3 gives an empty string, which the Plics
            // generator then returns in place of leer.bmp.
            switch (applicationTypeSel)
            {
                case 0:
                    strKey = "PgDF_APP_8x06x_Fuellstand.png";
                    break;
                case 1:
                    strKey = "PgDF_APP_8x06x_Filter.png";
                    break;
                case 2:
                    strKey = "PgDF_APP_8x06x_Blende.png";
                    break;
            }
            return strKey;
        }

        /// <summary>
        /// Only 0 maps to the bunker picture. Every other value, including negative ones, gets the
        /// storage tank.
        /// </summary>
        private static String pictureNameFlexP2(int applicationTypeSel)
        {
            // Example: 0 gives PgFX_APP_3x06x_Bunker.png, and 1 or 7 give
            // PgFX_APP_3x06x_Lagertank.png.
            String strKey = "";
            //Tank
            if (applicationTypeSel == 0)
                strKey = "PgFX_APP_3x06x_Bunker.png";
            else
                strKey = "PgFX_APP_3x06x_Lagertank.png";
            return strKey;
        }

        /// <summary>
        /// Only applications 0 and 1 produce a name. Any other value returns an empty string, which
        /// replaces leer.bmp in the Plics generator.
        /// </summary>
        private static String pictureNameBarP2(int applicationTypeSel, ZalvarenSubDeviceId id)
        {
            String strKey = "";
            switch (applicationTypeSel)
            {
                case 0:
                    // Worked example: device 150 gives PgBR_APP_Level_5x150.png, device 67 gives
                    // PgBR_APP_Level_5x066.png, and any other device keeps
                    // PgBR_APP_Level_5xxxxx.png.
                    strKey = "PgBR_APP_Level_5xxxxx.png";
                    // Device 150 is checked before devices 66 and 67. The checks are independent,
                    // and a later match overwrites an earlier one.
                    if (id.DeviceTypeNo == "150")
                        strKey = "PgBR_APP_Level_5x150.png";
                    if (id.DeviceTypeNo == "66" || id.DeviceTypeNo == "67")
                        strKey = "PgBR_APP_Level_5x066.png";
                    break;
                case 1:
                    // Application 1 gives the ZS picture for every device number.
                    strKey = "PgBR_APP_ZS_5xxxxx.png";
                    break;
            }
            return strKey;
        }

        /// <summary>
        /// Values 2 and 4 both select the envelope-tube picture. All other sensor types share the
        /// plain picture.
        /// </summary>
        private static String pictureNameCalP2(int huellrohr)
        {
            String strKey = "";
            // Example: a sensor type of 4 gives the Huellrohr picture, while 0, 1, 3 or any other
            // value give PgCL_APP_6xxxx.png.
            switch (huellrohr)
            {
                case 2://  rbStady_CalPressureExtDoubleRodProbe 'CAL_Huellrohrkompensation
                case 4://  rbStady_CalPressureExtInteliHUP -Huellrohr 40mbar
                    strKey = "PgCL_APP_6xxxx_Huellrohr.png";
                    break;
                default:
                    strKey = "PgCL_APP_6xxxx.png";
                    break;
            }
            return strKey;
        }

        /// <summary>
        /// Chooses a solids or vessel tail by the P3 medium value and prefixes it with PgPs, an
        /// optional WL marker and _APP_1x06x_. Unlike pictureNamePulsP2, each tail here already
        /// ends in .png.
        /// </summary>
        private static String pictureNamePulsP3(InstanceVariables instData, DtmContext context, int applicationTypeSel)
        {
            String strKey = "";
            String strWl = "";
            // IsWL61 receives the device type id string from the context, not the argument bundle
            // used by other P3PulsFlexFunctions checks.
            P3PulsFlexFunctions p3PulsFlexFunctions = new P3PulsFlexFunctions();
            // WL61 devices get "WL" inserted right after "PgPs". For example, a silo gives
            // PgPsWL_APP_1x06x_Silo.png.
            if (p3PulsFlexFunctions.IsWL61(context.DeviceTypeId)) strWl = "WL";
            //'Bulk_Solids'
            if (applicationTypeSel == 1)
            {
                // Solids values 0 to 5 are named, and anything else gives NichtBekannt_sol.png.
                // There is no assistant variant here, unlike in the FMCW solids generator.
                switch (instData.GetVariable("ApplicationTypeSolids").ValueInt)
                {
                    case 0:             //'Silo'																
                        {
                            strKey = "Silo.png";
                            break;
                        }
                    case 1:             //'Bunker' 																
                        {
                            strKey = "Bunker.png";
                            break;
                        }
                    case 2:             //'Bunker_ScheltelleBefuellung'															
                        {
                            strKey = "BunkerSchnelleBefuellung.png";
                            break;
                        }
                    case 3:             //'Bulk_solids' 															
                        {
                            strKey = "ProfilerfassungSchuettguthalden.png";
                            break;
                        }
                    case 4:             //'Crusher'																
                        {
                            strKey = "Brecher.png";
                            break;
                        }
                    case 5:             //'Demonstration_Test'													
                        {
                            strKey = "DemonstrationTest.png";
                            break;
                        }
                    default:            //'NichtBekannt_sol'																			
                        {
                            strKey = "NichtBekannt_sol.png";
                            break;
                        }
                }
            }
            //'Vessel'
            if (applicationTypeSel == 0)
            {
                // Vessel values 0 to 12 are named, and anything else gives NichtBekannt_liq.png.
                // Example: 9 on a WL61 device gives PgPsWL_APP_1x06x_PegelGewaesser.png.
                switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                {
                    case 0:             //'Storage_Tank'																
                        {
                            strKey = "Lagertank.png";
                            break;
                        }
                    case 1:             //'Agitator' 																
                        {
                            strKey = "Ruehrwerk.png";
                            break;
                        }
                    case 2:             //'Ship'															
                        {
                            strKey = "Schiff.png";
                            break;
                        }
                    case 3:             //'Reactor' 															
                        {
                            strKey = "Reaktion.png";
                            break;
                        }
                    case 4:             //'Dosing_Vessel'																
                        {
                            strKey = "Dosierbehaelter.png";
                            break;
                        }
                    case 5:             //'Standpipe'													
                        {
                            strKey = "Standrohr.png";
                            break;
                        }
                    case 6:             //'Bypass'																
                        {
                            strKey = "Bypass.png";
                            break;
                        }
                    case 7:             //'Plastic_Tank'																
                        {
                            strKey = "Kunststofftank.png";
                            break;
                        }
                    case 8:             //'Mobile_Plastic_Tank'																
                        {
                            strKey = "MobilerKunststofftank.png";
                            break;
                        }
                    case 9:             //'Tide'																
                        {
                            strKey = "PegelGewaesser.png";
                            break;
                        }
                    case 10:             //'Open_Flume'																
                        {
                            strKey = "OffeneGerinne.png";
                            break;
                        }
                    case 11:             //'Rain'																
                        {
                            strKey = "RegenwasserUeberfallWehr.png";
                            break;
                        }
                    case 12:             //'Demonstration_Test'																
                        {
                            strKey = "DemonstrationTest.png";
                            break;
                        }
                    default:            //'NichtBekannt_liq'																			
                        {
                            strKey = "NichtBekannt_liq.png";
                            break;
                        }
                }
            }
            // If the application is neither 0 nor 1, the key stays empty and the name ends with
            // "_APP_1x06x_" and has no extension.
            return "PgPs" + strWl + "_APP_1x06x_" + strKey;
        }

        /// <summary>
        /// Returns an empty string for a medium other than 0 or 1 and for unlisted application
        /// values, because the name starts empty and no default branch sets it.
        /// </summary>
        private static String pictureNameFlexP3(InstanceVariables instData, DtmContext context, int applicationTypeSel, String pictureType)
        {
            DtmMethodArgument dtmArguments = new DtmMethodArgument(instData, context, null);
            P3PulsFlexFunctions p3PulsFlexFunctions = new P3PulsFlexFunctions();
            var strPictureName = "";

            //'Bulk solids:
            if (applicationTypeSel == 1)
            {
                // Solids 0 and 1 share the metal silo picture, and 2 gives the demonstration
                // picture. 3 or any other value leaves the name empty.
                switch (instData.GetVariable("ApplicationTypeSolids").ValueInt)
                {
                    case 0:             //'Silo'																
                    case 1:             //'Bunker'															
                        {
                            strPictureName = "PgFX_APP_3x08x_SiloMetall.png";
                            break;
                        }
                    case 2:             //'Demonstration_Test'													
                        {
                            strPictureName = "PgFx_APP_3x08x_DemonstrationTest.png";
                            break;
                        }
                }
            }
            //'Vessel
            if (applicationTypeSel == 0)
            {
                // Vessel cases 1 to 3 follow the coax and gas rules of the Level branch of
                // PictureGeneratorAdjFlexP3. They use APP names, and plain Trennschicht instead of
                // AbgleichTrennschicht when no gas phase is set. Values above 4 leave the name
                // empty.
                switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                {
                    case 0:             //'Storage_Tank'																
                        {
                            strPictureName = "PgFX_APP_3x08x_Lagertank.png";
                            break;
                        }
                    // Coax probes get the tank picture instead of the bypass picture, as in the
                    // adjustment generator.
                    case 1:
                        {
                            if (p3PulsFlexFunctions.ProbeTypeCoax(dtmArguments) || p3PulsFlexFunctions.ProbeTypeCoaxRef(dtmArguments))
                                strPictureName = "PgFX_APP_3x08x_Lagertank.png";
                            else
                                strPictureName = "PgFX_APP_3x08x_Bypass.png";
                            break;
                        }
                    // Application 2 ignores the probe type and chooses only by gas phase: 0 gives
                    // Trennschicht and any other value gives Trennschicht_Gas.
                    case 2:
                        {
                            if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                strPictureName = "PgFX_APP_3x08x_Trennschicht.png";
                            else
                                strPictureName = "PgFX_APP_3x08x_Trennschicht_Gas.png";
                            break;
                        }
                    // Application 3 uses the Trennschicht names for coax probes and the
                    // Trennschicht_Bypass names for all other probes, each with a _Gas variant
                    // when a gas phase is set.
                    case 3:
                        {
                            if (p3PulsFlexFunctions.ProbeTypeCoax(dtmArguments) || p3PulsFlexFunctions.ProbeTypeCoaxRef(dtmArguments))
                            {
                                if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                    strPictureName = "PgFX_APP_3x08x_Trennschicht.png";
                                else
                                    strPictureName = "PgFX_APP_3x08x_Trennschicht_Gas.png";
                            }
                            else
                            {
                                if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                    strPictureName = "PgFX_APP_3x08x_Trennschicht_Bypass.png";
                                else
                                    strPictureName = "PgFX_APP_3x08x_Trennschicht_Bypass_Gas.png";
                            }
                            break;
                        }
                    case 4:             //'Demonstration_Test'														
                        {
                            if (pictureType == "Assistant")
                                strPictureName = "PgFx_APP_3x08x_DemonstrationTest.png";
                            else
                                strPictureName = "PgFx_APP_3x08x_DemonstrationTest.png";
                            break;
                        }
                }
            }
            return strPictureName;
        }
        #endregion

        #endregion

        #region BaseSettings

        /// <summary>
        /// Picks the basic settings picture from the function namespace, the WL61 check and the
        /// measuring type. The parsed device id is used only for the ProTrac check.
        /// </summary>
        [DtmFunctionAttribute("PictureGeneratorBaseSettings")]
        public static string PictureGeneratorBaseSettings(InstanceVariables instData, DtmContext context)
        {
            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            // This default stays for P3 namespaces that are not WL61, and for any other namespace
            // whose measuring type is not proTrac.
            String strPictureName = "PgPS_GS_1x06x.png";
            // These three namespaces are checked by name before the ProTrac check. A P3 device
            // never reaches the ProTrac picture.
            if (context.FunctionNameSpace == "P3" || context.FunctionNameSpace == "P3Bar" || context.FunctionNameSpace == "P3FMCW")
            {
                P3PulsFlexFunctions p3PulsFlexFunctions = new P3PulsFlexFunctions();
                // On the P3 path the WL61 check reads SubDeviceType from instData, so instData
                // must be non-null there. The ProTrac path uses only the context.
                if (p3PulsFlexFunctions.IsWL61(instData.GetVariable("SubDeviceType").ValueStr))
                    strPictureName = "PgPSWL_GS_1x06x.png";
            }
            else if (zalvarenSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                strPictureName = "PgPRO_Inbetriebnahme_7xxxx.png";

            return strPictureName;
        }
        #endregion

        #region ChangeAddress

        [DtmFunctionAttribute("PictureGeneratorChangeAddress")]
        public static string PictureGeneratorChangeAddress(InstanceVariables instData, DtmContext context)
        {
            // This HART name is the default. It is also the result for a HART device outside P3
            // and for a non-WL61 HART device on P3.
            String strPictureName = "PgPS_Hart_1x06xx.png";

            DtmMethodArgument dtmArguments = new DtmMethodArgument(instData, context, null);
            // IsHart and IsModbus are called on the object returned for the context's
            // FunctionNameSpace, with the argument bundle built above.
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            // HART is checked before Modbus. A device reporting both gets the HART picture.
            if (functions.IsHart(dtmArguments))
            {
                // The P3 check here reads context.Plattform, whereas the Plics generator reads the
                // platform from the parsed device type id.
                if (context.Plattform == "P3")
                {
                    // The explicit cast needs the namespace object on P3 to be a P3Functions. With
                    // any other type, the cast throws InvalidCastException.
                    P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    if (p3Functions.IsWL61(instData.GetVariable("SubDeviceType").ValueStr))
                        strPictureName = "PgPSWL_Hart_1x06xx.png";
                    else
                        strPictureName = "PgPS_Hart_1x06xx.png";
                }
                else
                    strPictureName = "PgPS_Hart_1x06xx.png";
            }
            else if (functions.IsModbus(dtmArguments))
            {
                // Modbus is reached only when IsHart is false. The Modbus picture is the same on
                // every platform.
                strPictureName = "PgMODBUS_Geraeteadresse.png";
            }
            else if (context.Plattform == "P3")
            {
                // Devices that are neither HART nor Modbus get a PA/FF address picture. On P3 the
                // WL61 check picks the WL variant, as it does for HART.
                P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                if (p3Functions.IsWL61(instData.GetVariable("SubDeviceType").ValueStr))
                    strPictureName = "PgPSWL_Geraeteadresse_PA_FF.png";
                else
                    strPictureName = "PgXX_Geraeteadresse_PA_FF.png";
            }
            else
                strPictureName = "PgXX_Geraeteadresse_PA_FF.png";

            return strPictureName;
        }
        #endregion

        #region DielectricCalcFlexP3

        [DtmFunctionAttribute("PictureGeneratorDielectricCalcFlexP3")]
        public static string PictureGeneratorDielectricCalcFlexP3(InstanceVariables instData, DtmContext context)
        {
            String pictureName = "PgFX_Distanz_DzAssi.png";

            P3PulsFlexFunctions p3PulsFlexFunctions = new P3PulsFlexFunctions();
            // Interface applications pick a picture by application 2 versus any other value, and
            // by gas phase. Everything else shows the distance assistant picture.
            if (p3PulsFlexFunctions.IsInterfaceApp(new DtmMethodArgument(instData, context, null)))
            {
                // This assignment runs before the null check, so an interface application with
                // null instData still gets the plain interface picture.
                pictureName = "PgFX_APP_3x08x_ErCalculate_Trennschicht.png";
                if (instData != null)
                {
                    // Application 2 gives the non-bypass names. Any other interface application,
                    // such as 3, gives the _Bypass names.
                    if (instData.GetVariable("ApplicationTypeLiquids").ValueInt == 2)
                    {
                        if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                            pictureName = "PgFX_APP_3x08x_ErCalculate_Trennschicht.png";
                        else
                            pictureName = "PgFX_APP_3x08x_ErCalculate_Trennschicht_Gas.png";
                    }
                    else
                    {
                        // Example: application 3 with a non-zero gas phase gives
                        // PgFX_APP_3x08x_ErCalculate_Trennschicht_Bypass_Gas.png.
                        if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                            pictureName = "PgFX_APP_3x08x_ErCalculate_Trennschicht_Bypass.png";
                        else
                            pictureName = "PgFX_APP_3x08x_ErCalculate_Trennschicht_Bypass_Gas.png";
                    }
                }
            }
            else
                pictureName = "PgFX_Distanz_DzAssi.png";
            return pictureName;
        }
        #endregion

        #region P3Display	

        [DtmFunctionAttribute("PictureGeneratorDisplayP3")]
        public static string PictureGeneratorDisplayP3(InstanceVariables instData, DtmContext context)
        {
            // View1 is both the default and the result for page id 10001, so a missing variable
            // and id 10001 give the same name. instData itself is read without a null check.
            String pageName = "PgXX_DIS_View1.png";

            InstanceVariable val1 = instData.GetVariable("DisplayConfig_PictureSelection");
            // Some devices do not have DisplayConfig_PictureSelection. In that case the older
            // page-id variable is used. If neither exists, View1 is returned.
            if (val1 == null) val1 = instData.GetVariable("PlicscomPageIdSel");
            if (val1 != null)
            {
                // Example: 10002 gives PgXX_DIS_View2.png, while 10004 keeps View1.
                var picNumber = val1.ValueInt;
                // Only the page ids 10001–10003 map to pictures. Every other id keeps View1.
                switch (picNumber)
                {
                    case 10002:
                        pageName = "PgXX_DIS_View2.png";
                        break;
                    case 10001:
                        pageName = "PgXX_DIS_View1.png";
                        break;
                    case 10003:
                        pageName = "PgXX_DIS_View3.png";
                        break;
                }
            }
            return pageName;
        }
        #endregion

        #region LockUnlock

        [DtmFunctionAttribute("PictureGeneratorLockUnlock")]
        public static string PictureGeneratorLockUnlock(InstanceVariables instData, DtmContext context)
        {
            // The PS pin picture is the default. Most branches below assign the same name again,
            // so only a few cases change the result.
            String strPictureName = "PgPS_Pin_1x06x.png";

            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            // On P3, sonic devices keep the default picture. On other platforms, unlisted
            // measuring types also keep it.
            if (context.Plattform == "P3")
            {
                // On P3 only puls can change the result, and only for WL61 devices. fmcw, flex and
                // the pressure types assign the default name again.
                switch (zalvarenSubDeviceId.MeasType)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.puls:
                        {
                            P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                            // Here IsWL61 is called on a P3Functions object with the device type
                            // id, while ChangeAddress passes the SubDeviceType variable instead.
                            if (p3Functions.IsWL61(context.DeviceTypeId))
                                strPictureName = "PgPSWL_Pin_1x06x.png";
                            else
                                strPictureName = "PgPS_Pin_1x06x.png";
                            break;
                        }
                    case ZalvarenSubDeviceId.MeasuringTypes.fmcw:
                        {
                            strPictureName = "PgPS_Pin_1x06x.png";
                            break;
                        }
                    case ZalvarenSubDeviceId.MeasuringTypes.flex:
                        {
                            strPictureName = "PgPS_Pin_1x06x.png";
                            break;
                        }
                    case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                        {
                            strPictureName = "PgPS_Pin_1x06x.png";
                            break;
                        }
                    case ZalvarenSubDeviceId.MeasuringTypes.son:
                        {
                            break;
                        }
                }
            }
            else
            {
                // Outside P3 only Met6xx and proTrac change the result. puls and flex assign the
                // default name again, and unlisted types keep it.
                switch (zalvarenSubDeviceId.MeasType)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.puls:
                        {
                            strPictureName = "PgPS_Pin_1x06x.png";
                            break;
                        }
                    case ZalvarenSubDeviceId.MeasuringTypes.flex:
                        {
                            strPictureName = "PgPS_Pin_1x06x.png";
                            break;
                        }
                    case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
                        {
                            // This exact device type id selects the display lock picture. All
                            // other Met6xx devices use the Met391 lock.
                            if (context.DeviceTypeId == "160820")
                                strPictureName = "PgDIS_Lock.png";
                            else
                                strPictureName = "PgMET391_Lock.png";
                            break;
                        }
                    // The ProTrac lock picture depends only on the measuring type. No instance
                    // variable is read on this path.
                    case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
                        {
                            strPictureName = "PgPRO_Lock_7xxxx.png";
                            break;
                        }
                }
            }
            return strPictureName;
        }
        #endregion

        #region Bar80

        [DtmFunctionAttribute("PictureGeneratorLowFlowSupBar80")]
        public static String PictureGeneratorLowFlowSupBar80(InstanceVariables instData)
        {
            // Null instData and any type other than 10 return the plain low-flow picture. Type 3
            // assigns that same name again.
            String picture = "PgBR_Schleichmenge.png";
            if (instData != null)
            {
                // Only linearisation types 3 and 10 are distinguished here. Any other type keeps
                // the plain picture.
                if (instData.GetVariable("LinearisationTypeSel").ValueInt == 3)
                {
                    picture = "PgBR_Schleichmenge.png";
                }
                else if (instData.GetVariable("LinearisationTypeSel").ValueInt == 10)
                {
                    picture = "PgBR_Schleichmenge_BI.png";
                }
            }
            return picture;
        }
        #endregion
        #region Bar80

        //LOCATION
        [DtmFunctionAttribute("PictureGeneratorOffsetBar80")]
        public static string PictureGeneratorOffsetBar80(InstanceVariables instData, DtmContext context)
        {
            // The position-correction picture is the default. It is also the result for all
            // non-differential devices and for differential applications outside 1 to 5.
            String strPictureName = "PgBr_Lagekorrektur_5xxxx.png";

            DtmMethodArgument dtmArguments = new DtmMethodArgument(instData, context, null);
            P3BarFunctions p3BarFunctions = new P3BarFunctions();
            bool isElDif = (instData != null) && p3BarFunctions.IsElDif(dtmArguments);
            bool isDif = p3BarFunctions.IsDif(dtmArguments);

            if (instData != null)
            {
                // Non-differential devices always use the position correction picture. For
                // differential devices, applications 1 and 5 use the flow offset picture.
                if (isDif)
                {
                    // Example: a differential device with application 3 gives
                    // PgBr_Offset_8xxxx.png, and application 5 gives the _Flow variant.
                    switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 2: //'Level_Pressure'
                        case 3: //'Density_Pressure'	
                        case 4: //'Interface_Pressure'
                            {
                                strPictureName = "PgBr_Offset_8xxxx.png";
                                break;
                            }
                        case 1: //'Differential_Pressure'
                        case 5: //'APP_FLOW'
                            {
                                strPictureName = "PgBr_Offset_8xxxx_Flow.png";
                                break;
                            }
                    }
                }
                else
                {
                    strPictureName = "PgBr_Lagekorrektur_5xxxx.png";
                }
            }

            return strPictureName;
        }
        #endregion

        #region ProTrac

        #region OutputXRay
        [DtmFunctionAttribute("PictureGeneratorOutputXRay")]
        public static string PictureGeneratorOutputXRay(InstanceVariables instData)
        {
            // instData is read directly, so it must be non-null here.
            String picture = "PgPRO_OutputXRay_7xxxx_SafeState.png";
            // Only values 0 and 1 are mapped. Any other alarm indication keeps the safe-state
            // picture.
            switch (instData.GetVariable("XRayAlarmIndication").ValueInt)
            {
                // Value 0 is the only one that changes the result. Value 1 assigns the default
                // again.
                case 0:
                    picture = "PgPRO_OutputXRay_7xxxx_Dithering.png";
                    break;
                case 1:
                    picture = "PgPRO_OutputXRay_7xxxx_SafeState.png";
                    break;
            }

            return picture;
        }
        #endregion

        #region PbAddValue
        [DtmFunctionAttribute("PictureGeneratorPbAddValue")]
        public static string PictureGeneratorPbAddValue(DtmContext context)
        {
            // Only the context is used and no instance variables are read, so the result depends
            // on the device type id alone.
            String strPictureName = "PgPS_ADDPA_x2xxx.png";

            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            // Measuring types other than flex and the three pressure types keep the generic PS
            // name.
            switch (zalvarenSubDeviceId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    {
                        // Among flex devices, only number 67 has its own PA picture. All others
                        // keep the generic one.
                        if (zalvarenSubDeviceId.DeviceTypeNo == "67")
                            strPictureName = "PgFX_ADDPA_32067.png";
                        break;
                    }
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    {
                        strPictureName = "PgBR_ADDPA_x2xxx.png";
                        break;
                    }
            }

            return strPictureName;
        }
        #endregion

        #region ProbeLenFlexP3
        [DtmFunctionAttribute("PictureGeneratorProbeLenFlexP3")]
        public static string PictureGeneratorProbeLenFlexP3(InstanceVariables instData)
        {
            // The default spells FX in capitals, while the range results use Fx. Null instData or
            // a type outside 0 to 299 return the FX spelling.
            String picture = "PgFX_Dichtflaeche_3x08x_Stab.png";

            if (instData != null)
            {

                // The three range checks are separate ifs over disjoint ranges, so at most one of
                // them assigns. Example: 150 gives the Seil picture, and 300 keeps the default.
                int probeTypeSel = instData.GetVariable("ProbeFlex_Type").ValueInt;

                // Probe type ranges are 0–99 for a rod, 100–199 for a rope and 200–299 for a coax.
                // Any value outside 0–299, including a negative one, keeps the initial name.
                if ((probeTypeSel >= 0) && (probeTypeSel <= 99))
                {
                    picture = "PgFx_Dichtflaeche_3x08x_Stab.png";
                }

                if ((probeTypeSel >= 100) && (probeTypeSel <= 199))
                {
                    picture = "PgFx_Dichtflaeche_3x08x_Seil.png";
                }

                if ((probeTypeSel >= 200) && (probeTypeSel <= 299))
                {
                    picture = "PgFx_Dichtflaeche_3x08x_Koax.png";
                }
            }


            return picture;
        }
        #endregion

        #region ProTracADJ
        [DtmFunctionAttribute("PictureGeneratorProTracAdj")]
        public static string PictureGeneratorProTracAdj(InstanceVariables instData)
        {
            // instData is read without a null check, so it must be non-null. The level default is
            // returned for application values outside the listed cases.
            String picture = "PgPRO_ADJ_Level.png";
            String picExt = "";
            String picExtFiber = "";
            // The sub-device id is parsed from the SubDeviceType instance variable here, not from
            // the context's device type id.
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ProTracFunctions p = new ProTracFunctions();
            // The extension depends only on the device number. The same number always gives the
            // same suffix here.
            picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo); 

            // Weigh scale pictures only exist in a fiber variant. Any other extension is dropped
            // for them.
            if (picExt == "_Fiber")
            {
                // picExtFiber stays empty unless the standard extension is exactly _Fiber, so
                // weigh-scale names get either _Fiber or no suffix.
                picExtFiber = picExt;
            }


            // Application values are matched against the Applications enum cast to int. A value
            // outside the listed members keeps the level default.
            switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)ProTracFunctions.Applications.level:
                    {
                        // These device numbers have no level adjustment picture with an extension.
                        switch (subDeviceType.DeviceTypeNo)
                        {
                            // Example: device 211 with the level application gives
                            // PgPRO_ADJ_Level.png, whatever its standard extension is. Other
                            // devices append the extension.
                            case "202":
                            case "211":
                            case "206":
                            case "207":
                                picture = "PgPRO_ADJ_Level.png";
                                break;
                            default:
                                picture = "PgPRO_ADJ_Level" + picExt + ".png";
                                break;
                        }
                        break;
                    }
                case (int)ProTracFunctions.Applications.density:
                    {
                        picture = "PgPRO_APP_Density" + picExt + ".png";
                        break;
                    }
                case (int)ProTracFunctions.Applications.massFlow:
                    {
                        picture = "PgPRO_APP_MassFlow" + picExt + ".png";
                        break;
                    }
                case (int)ProTracFunctions.Applications.weighScale:
                    {
                        // Example: a standard extension of _Fiber gives
                        // PgPRO_ADJ_WeighScale_Fiber.png. Any other extension is dropped.
                        picture = "PgPRO_ADJ_WeighScale" + picExtFiber + ".png";
                        break;
                    }
                case (int)ProTracFunctions.Applications.stdSlave:
                    {
                        picture = "PgPRO_APP_StdSlave" + picExt + ".png";
                        break;
                    }
                case (int)ProTracFunctions.Applications.pointLevel:
                    {
                        picture = "PgPRO_ADJ_PointLevel" + picExt + ".png";
                        break;
                    }
                case (int)ProTracFunctions.Applications.summationSlave:
                    {
                        switch (subDeviceType.DeviceTypeNo)
                        {
                            // Summation slave drops the extension for the same four device numbers
                            // as the level case.
                            case "202":
                            case "211":
                            case "206":
                            case "207":
                                picture = "PgPRO_APP_SummSlave.png";
                                break;
                            default:
                                picture = "PgPRO_APP_SummSlave" + picExt + ".png";
                                break;
                        }
                        break;
                    }
                case (int)ProTracFunctions.Applications.vaporCompensation:
                    {
                        picture = "PgPRO_APP_VaporComp" + picExt + ".png";
                        break;
                    }
                case (int)ProTracFunctions.Applications.weighScaleSumSlave:
                    {
                        // Like the weigh scale, the weigh-scale summation slave uses picExtFiber,
                        // so it carries either _Fiber or nothing.
                        picture = "PgPRO_APP_WeighScale_SummSlave" + picExtFiber + ".png";
                        break;
                    }
                case (int)ProTracFunctions.Applications.xRayAlarm:
                    {
                        picture = "PgPRO_APP_XRay" + picExt + ".png";
                        break;
                    }
            }

            return picture;
        }
        #endregion

        #region ProTracADJPoint
        [DtmFunctionAttribute("PictureGeneratorProTracAdjPoint")]
        public static string PictureGeneratorProTracAdjPoint(InstanceVariables instData)
        {
            // picture starts empty but is always assigned after the switch, so the method never
            // returns an empty string.
            String picture = "";
            String stdAdj = "";
            // Application types other than these three leave the prefix empty. For example, a
            // level device gives PgPRO_ADJ_Point plus the extension.
            switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
            {
                // Adjust mode 1 appends 2. Every other mode value, 0 included, appends 1.
                case (int)ProTracFunctions.Applications.stdSlave:
                    {
                        stdAdj = "StdSlave_";
                        if (instData.GetVariable("PointLevelAdjustMode").ValueInt == 1)
                            stdAdj += "2";
                        else
                            stdAdj += "1";
                        break;
                    }
                case (int)ProTracFunctions.Applications.pointLevel:
                    {
                        stdAdj = "PointLevel_";
                        if (instData.GetVariable("PointLevelAdjustMode").ValueInt == 1)
                            stdAdj += "2";
                        else
                            stdAdj += "1";
                        break;
                    }
                case (int)ProTracFunctions.Applications.xRayAlarm:
                    {
                        // X-ray alarm reads XRayAdjustMode instead of PointLevelAdjustMode, with
                        // the same rule: 1 appends 2, and anything else appends 1.
                        stdAdj = "XRAY_";
                        if (instData.GetVariable("XRayAdjustMode").ValueInt == 1)
                            stdAdj += "2";
                        else
                            stdAdj += "1";
                        break;
                    }
            }

            // The extension is computed after the switch and applied to every application,
            // including those that leave stdAdj empty.
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ProTracFunctions p = new ProTracFunctions();
            string picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo);
            // For example, point level with adjust mode 1 and an empty extension gives
            // PgPRO_ADJ_PointLevel_2Point.png.
            picture = "PgPRO_ADJ_" + stdAdj + "Point" + picExt + ".png";

            return picture;
        }
        #endregion


        #region ProTracApplication
        [DtmFunctionAttribute("PictureGeneratorProTracApplication")]
        public static string PictureGeneratorProTracApplication(InstanceVariables instData, DtmContext context, String selectedItem)
        {
            String picture = "PgPRO_APP_Level.png";
            // viaPic collects one character per option flag: 1 for any non-zero variable and 0
            // otherwise. Each application builds its own key length and order, and the key is
            // matched against literal strings.
            String viaPic = "";
            String picExt = "";
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ProTracFunctions p = new ProTracFunctions();
            // The standard extension is computed once here. The level branch for four device
            // numbers, the weigh-scale branch and the weigh-scale summation slave branch replace
            // it before use.
            picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo);

            // selectedItem must hold a decimal integer. int.Parse throws on null or non-numeric
            // text, so the default picture is never reached in that case.
            switch (int.Parse(selectedItem))
            {
                case (int)ProTracFunctions.Applications.level:
                    // The four flag checks below can only produce keys made of 0 and 1, and every
                    // such four-character key appears in the key switch.
                    picture = "PgPRO_APP_Level.png";

                    // This is the first character of the key. Each later check appends one more
                    // character, so the order of these four checks decides what each position
                    // means.
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        viaPic = "1";
                    else
                        viaPic = "0";

                    // Second character: vapour compensation, set when OptVaporcomp is non-zero.
                    if (instData.GetVariable("OptVaporcomp").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";

                    // Standardisation counts as on if either the digital input or the option is
                    // set.
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";

                    // Fourth character: summation. Example: only OptVaporcomp and OptSummation set
                    // gives 0101 and PgPRO_APP_Level_SummVapor plus the extension.
                    if (instData.GetVariable("OptSummation").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";


                    // For these device numbers, the extension from GetStandardPicExtFromDevType is
                    // dropped for level pictures only. The other application types further down
                    // still use it.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        // Example: device 206 with all flags off gives PgPRO_APP_Level.png. A
                        // device outside this list gets its standard extension appended.
                        case "202":
                        case "211":
                        case "206":
                        case "207":
                            picExt = "";
                            break;
                    }
                    // The four flags form a key read left to right as X-ray, vapour compensation,
                    // standardisation, summation. For example, X-ray on with summation on gives
                    // "1001" and PgPRO_APP_Level_SummXRay plus the extension. Any other key keeps
                    // PgPRO_APP_Level.png.
                    switch (viaPic)
                    {
                        case "0000":
                            picture = "PgPRO_APP_Level" + picExt + ".png";
                            break;
                        case "0001":
                            picture = "PgPRO_APP_Level_Summ" + picExt + ".png";
                            break;
                        case "0010":
                            picture = "PgPRO_APP_Level_Std" + picExt + ".png";
                            break;
                        case "0011":
                            picture = "PgPRO_APP_Level_SummStd" + picExt + ".png";
                            break;
                        case "0100":
                            picture = "PgPRO_APP_Level_Vapor" + picExt + ".png";
                            break;
                        case "0101":
                            picture = "PgPRO_APP_Level_SummVapor" + picExt + ".png";
                            break;
                        case "0110":
                            picture = "PgPRO_APP_Level_StdVapor" + picExt + ".png";
                            break;
                        case "0111":
                            picture = "PgPRO_APP_Level_SummStdVapor" + picExt + ".png";
                            break;
                        case "1000":
                            picture = "PgPRO_APP_Level_XRay" + picExt + ".png";
                            break;
                        case "1001":
                            picture = "PgPRO_APP_Level_SummXRay" + picExt + ".png";
                            break;
                        case "1010":
                            picture = "PgPRO_APP_Level_StdXRay" + picExt + ".png";
                            break;
                        case "1011":
                            picture = "PgPRO_APP_Level_SummStdXRay" + picExt + ".png";
                            break;
                        case "1100":
                            picture = "PgPRO_APP_Level_VaporXRay" + picExt + ".png";
                            break;
                        case "1101":
                            picture = "PgPRO_APP_Level_SummVaporXRay" + picExt + ".png";
                            break;
                        case "1110":
                            picture = "PgPRO_APP_Level_StdVaporXRay" + picExt + ".png";
                            break;
                        case "1111":
                            picture = "PgPRO_APP_Level_SummStdVaporXRay" + picExt + ".png";
                            break;

                    }
                    break;
                // Each case starts from the empty viaPic set at the top, so the density key is
                // built fresh with three characters.
                case (int)ProTracFunctions.Applications.density:
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        viaPic = "1";
                    else
                        viaPic = "0";

                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";

                    // Third character: temperature compensation. Example: only OptXRay set gives
                    // 010 and PgPRO_APP_DensityXRay plus the extension.
                    if (instData.GetVariable("OptTempcomp").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";

                    // The density key is read as standardisation, X-ray, temperature compensation.
                    // This order differs from the level key. For example, "101" means
                    // standardisation and temperature compensation, which gives
                    // PgPRO_APP_DensityTempStd.
                    switch (viaPic)
                    {
                        case "000":
                            picture = "PgPRO_APP_Density" + picExt + ".png";
                            break;
                        case "001":
                            picture = "PgPRO_APP_DensityTemp" + picExt + ".png";
                            break;
                        case "010":
                            picture = "PgPRO_APP_DensityXRay" + picExt + ".png";
                            break;
                        case "011":
                            picture = "PgPRO_APP_DensityXRayTemp" + picExt + ".png";
                            break;
                        case "100":
                            picture = "PgPRO_APP_DensityStd" + picExt + ".png";
                            break;
                        case "101":
                            picture = "PgPRO_APP_DensityTempStd" + picExt + ".png";
                            break;
                        case "110":
                            picture = "PgPRO_APP_DensityXRayStd" + picExt + ".png";
                            break;
                        case "111":
                            picture = "PgPRO_APP_DensityXRayTempStd" + picExt + ".png";
                            break;
                    }
                    break;
                // Mass flow reads the same three variables in the same order as density. Only the
                // names in the key switch differ.
                case (int)ProTracFunctions.Applications.massFlow:
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        viaPic = "1";
                    else
                        viaPic = "0";

                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";

                    if (instData.GetVariable("OptTempcomp").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";

                    // Mass flow uses the same three-character key order as density:
                    // standardisation, X-ray, temperature. Most names here carry an underscore
                    // before the option part, but the standardisation-only name does not.
                    switch (viaPic)
                    {
                        case "000":
                            picture = "PgPRO_APP_MassFlow" + picExt + ".png";
                            break;
                        case "001":
                            picture = "PgPRO_APP_MassFlow_Temp" + picExt + ".png";
                            break;
                        case "010":
                            picture = "PgPRO_APP_MassFlow_XRay" + picExt + ".png";
                            break;
                        case "011":
                            picture = "PgPRO_APP_MassFlow_XRayTemp" + picExt + ".png";
                            break;
                        case "100":
                            picture = "PgPRO_APP_MassFlowStd" + picExt + ".png";
                            break;
                        case "101":
                            picture = "PgPRO_APP_MassFlow_TempStd" + picExt + ".png";
                            break;
                        case "110":
                            picture = "PgPRO_APP_MassFlow_XRayStd" + picExt + ".png";
                            break;
                        case "111":
                            picture = "PgPRO_APP_MassFlow_XRayTempStd" + picExt + ".png";
                            break;
                    }
                    break;
                case (int)ProTracFunctions.Applications.weighScale:
                    // The key switch below lists all eight three-character keys, so this name is
                    // always replaced.
                    picture = "PgPRO_APP_WeighScale.png";
                    // The weigh scale ignores the standard extension. Only these four device
                    // numbers get "_Fiber", and all others get no suffix at all.
                    picExt = "";
                    // Example: device 222 gives _Fiber. Every other device, including those whose
                    // standard extension is non-empty, gets no suffix.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            picExt = "_Fiber";
                            break;
                    }
                    // First character: X-ray. The next check adds the second character, summation.
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        viaPic = "1";
                    else
                        viaPic = "0";
                    if (instData.GetVariable("OptSummation").ValueInt != 0)
                        viaPic = viaPic + "1";
                    else
                        viaPic = viaPic + "0";
                    // A separate argument bundle is built here only for the IsNotSIL query.
                    DtmMethodArgument dtmArgumentsWS = new DtmMethodArgument(instData, context, null);
                    // The third key character reflects moisture compensation only when the version
                    // check passes and IsNotSIL is true. In every other case it is forced to "0",
                    // so the moisture pictures cannot appear.
                    if (p.IsCompatibleVersion(@"H", instData))//Tag218
                    {
                        if (p.IsNotSIL(dtmArgumentsWS))
                        {
                            if (instData.GetVariable("OptMoistcomp").ValueInt != 0)
                                viaPic = viaPic + "1";
                            else
                                viaPic = viaPic + "0";
                        }
                        else
                        {
                            viaPic = viaPic + "0";
                        } 
                    }
                    else
                    {
                        viaPic = viaPic + "0";
                    }

                    // The weigh scale key is read as X-ray, summation, moisture. For example,
                    // "011" gives PgPRO_APP_WeighScale_Summ_Moisture.
                    switch (viaPic)
                    {
                        case "000":
                            picture = "PgPRO_APP_WeighScale" + picExt + ".png";
                            break;
                        case "001":
                            picture = "PgPRO_APP_WeighScale_Moisture" + picExt + ".png";
                            break;
                        case "010":
                            picture = "PgPRO_APP_WeighScale_Summ" + picExt + ".png";
                            break;
                        case "011":
                            picture = "PgPRO_APP_WeighScale_Summ_Moisture" + picExt + ".png";
                            break;
                        case "100":
                            picture = "PgPRO_APP_WeighScale_XRay" + picExt + ".png";
                            break;
                        case "101":
                            picture = "PgPRO_APP_WeighScale_XRay_Moisture" + picExt + ".png";
                            break;
                        case "110":
                            picture = "PgPRO_APP_WeighScale_SummXRay" + picExt + ".png";
                            break;
                        case "111":
                            picture = "PgPRO_APP_WeighScale_SummXRay_Moisture" + picExt + ".png";
                            break;
                    }
                    break;
                case (int)ProTracFunctions.Applications.pointLevel:
                    // Point level uses a one-character key. Example: a non-zero OptXRay gives
                    // PgPRO_APP_PointLevel_Xray plus the extension, with a lowercase r in Xray.
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        viaPic = "1";
                    else
                        viaPic = "0";
                    if (viaPic == "1")
                        picture = "PgPRO_APP_PointLevel_Xray" + picExt + ".png";
                    else
                        picture = "PgPRO_APP_PointLevel" + picExt + ".png";
                    break;
                case (int)ProTracFunctions.Applications.stdSlave:
                    // Standard slave reads no option flags. Its name depends only on the standard
                    // extension.
                    picture = "PgPRO_APP_StdSlave" + picExt + ".png";
                    break;
                case (int)ProTracFunctions.Applications.summationSlave:
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        viaPic = "1";
                    else
                        viaPic = "0";

                    // Example: device 202 with standardisation on gives PgPRO_APP_SummSlaveStd.png
                    // with no extension. Another device gets its standard extension appended.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "202":
                        case "211":
                        case "206":
                        case "207":
                            if (viaPic == "1")
                                picture = "PgPRO_APP_SummSlaveStd.png";
                            else
                                picture = "PgPRO_APP_SummSlave.png";
                            break;
                        default:
                            if (viaPic == "1")
                                picture = "PgPRO_APP_SummSlaveStd" + picExt + ".png";
                            else
                                picture = "PgPRO_APP_SummSlave" + picExt + ".png";
                            break;
                    }
                    break;
                case (int)ProTracFunctions.Applications.vaporCompensation:
                    // Vapour compensation reads no flags and appends the standard extension.
                    picture = "PgPRO_APP_VaporComp" + picExt + ".png";
                    break;
                case (int)ProTracFunctions.Applications.weighScaleSumSlave:
                    // This resets the extension computed above, so only the fiber device numbers
                    // carry a suffix for this application.
                    picExt = "";
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            picExt = "_Fiber";
                            break;
                    }
                    picture = "PgPRO_APP_WeighScale_SummSlave" + picExt + ".png";
                    break;
                case (int)ProTracFunctions.Applications.xRayAlarm:
                    // X-ray alarm appends the standard extension without reading any flag.
                    picture = "PgPRO_APP_XRay" + picExt + ".png";
                    break;
            }
            return picture;
        }
        #endregion

        #region ProTracAutoStandardization
        [DtmFunctionAttribute("PictureGeneratorProTracAutoStandardization")]
        public static string PictureGeneratorProTracAutoStandardization(InstanceVariables instData)
        {
            // The ST31 level name is kept only for applications outside the four handled below.
            // instData is read without a null check.
            String picture = "PgPRO_Hintergrundstrahlung_Level_ST31.png";
            String picExt = "";
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ProTracFunctions p = new ProTracFunctions();

            // This mapping from device number to sensor suffix applies to every application below.
            // Unlisted numbers use _MT31.
            switch (subDeviceType.DeviceTypeNo)
            {
                // Example: device 210 gives _MT31, device 206 gives _MT32, device 223 gives _FT31,
                // and a number missing from every list falls to _MT31.
                case "202":
                case "211":
                    {
                        picExt = "_ST31";
                        break;
                    }

                case "203":
                case "210":
                    {
                        picExt = "_MT31";
                        break;
                    }

                case "197":
                case "196":
                case "204":
                case "209":
                case "206":
                case "207":
                    {
                        picExt = "_MT32";
                        break;
                    }

                case "200":
                case "223":
                case "201":
                case "222":
                    {
                        picExt = "_FT31";
                        break;
                    }

                default:
                    {
                        picExt = "_MT31";
                        break;
                    }
            }

            // Summation slave reuses the density picture. Other applications keep the default ST31
            // level picture.
            switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
            {
                // Example: device 200 with the level application gives
                // PgPRO_Istwertkorrektur_automatisch_FT31.png.
                case (int)ProTracFunctions.Applications.level:
                    picture = "PgPRO_Istwertkorrektur_automatisch" + picExt + ".png";
                    break;
                case (int)ProTracFunctions.Applications.density:
                    picture = "PgPRO_Istwertkorrektur_Density_automatisch" + picExt + ".png";
                    break;
                case (int)ProTracFunctions.Applications.massFlow:
                    picture = "PgPRO_Istwertkorrektur_MassFlow_automatisch" + picExt + ".png";
                    break;
                case (int)ProTracFunctions.Applications.summationSlave:
                    picture = "PgPRO_Istwertkorrektur_Density_automatisch" + picExt + ".png";
                    break;
            }

            return picture;
        }
        #endregion

        #region ProTracBackgroundR
        [DtmFunctionAttribute("PictureGeneratorProTracBackgroundR")]
        public static string PictureGeneratorProTracBackgroundR(InstanceVariables instData)
        {
            // Applications without a case here, such as the X-ray alarm, keep the ST31 level
            // default.
            String picture = "PgPRO_Hintergrundstrahlung_Level_ST31.png";
            String picExt = "";
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ProTracFunctions p = new ProTracFunctions();

            switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)ProTracFunctions.Applications.level:
                    // Here the suffix depends on both the application and the device number. A
                    // device number missing from a switch leaves the suffix empty, which gives the
                    // plain picture name.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        // For level, 206 and 207 map to _ST31 here, while the auto-standardisation
                        // generator maps them to _MT32.
                        case "202":
                        case "211":
                        case "206":
                        case "207":
                            {
                                picExt = "_ST31";
                                break;
                            }
                        case "203":
                        case "210":
                            {
                                picExt = "_MT31";
                                break;
                            }
                        case "197":
                        case "196":
                        case "204":
                        case "209":
                            {
                                picExt = "_MT32";
                                break;
                            }
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            {
                                // Fiber numbers get _Fiber for level here, where the
                                // auto-standardisation generator uses _FT31 for the same numbers.
                                picExt = "_Fiber";
                                break;
                            }
                    }

                    picture = "PgPRO_Hintergrundstrahlung_Level" + picExt + ".png";
                    break;

                case (int)ProTracFunctions.Applications.density:
                    // Density, standard slave and vapour compensation take the shared standard
                    // extension instead of a local table.
                    picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo);

                    picture = "PgPRO_Hintergrundstrahlung_Density" + picExt + ".png";
                    break;

                // For point level, 197 and 196 map to _PT31, while 202 and 211 map to _MT32. This
                // differs from the level mapping.
                case (int)ProTracFunctions.Applications.pointLevel:
                    // Devices outside these lists get no suffix, which gives
                    // PgPRO_Hintergrundstrahlung_PointLevel.png.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "203":
                        case "210":
                            {
                                picExt = "_MT31";
                                break;
                            }
                        case "197":
                        case "196":
                            {
                                picExt = "_PT31";
                                break;
                            }
                        case "202":
                        case "211":
                        case "204":
                        case "209":
                        case "206":
                        case "207":
                            {
                                picExt = "_MT32";
                                break;
                            }
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            {
                                picExt = "_Fiber";
                                break;
                            }
                    }

                    picture = "PgPRO_Hintergrundstrahlung_PointLevel" + picExt + ".png";
                    break;

                case (int)ProTracFunctions.Applications.massFlow:
                    // Mass flow groups 202, 211, 197 and 196 under _MT32, unlike the level table.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "203":
                        case "210":
                            {
                                picExt = "_MT31";
                                break;
                            }
                        case "197":
                        case "196":
                        case "202":
                        case "211":
                        case "204":
                        case "209":
                        case "206":
                        case "207":
                            {
                                picExt = "_MT32";
                                break;
                            }
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            {
                                // Fiber devices use the _MT33 suffix for mass flow instead of
                                // _Fiber.
                                picExt = "_MT33";
                                break;
                            }
                    }

                    picture = "PgPRO_Hintergrundstrahlung_MassFlow" + picExt + ".png";
                    break;

                case (int)ProTracFunctions.Applications.stdSlave:
                    picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo);

                    picture = "PgPRO_Hintergrundstrahlung_StdSlave" + picExt + ".png";
                    break;

                // Weigh scale, like the weigh-scale summation slave below, has only a fiber
                // suffix. Every other device gets the plain name.
                case (int)ProTracFunctions.Applications.weighScale:
                    picExt = "";
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            picExt = "_Fiber";
                            break;
                    }

                    picture = "PgPRO_Hintergrundstrahlung_WeighScale" + picExt + ".png";
                    break;

                case (int)ProTracFunctions.Applications.summationSlave:
                    // Summation slave maps every listed non-fiber number to _ST31 and the fiber
                    // numbers to _Fiber. Unlisted numbers get no suffix.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "202":
                        case "211":
                        case "206":
                        case "207":
                        case "203":
                        case "210":
                        case "197":
                        case "196":
                        case "204":
                        case "209":
                            {
                                picExt = "_ST31";
                                break;
                            }
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            {
                                picExt = "_Fiber";
                                break;
                            }
                    }

                    picture = "PgPRO_Hintergrundstrahlung_SummSlave" + picExt + ".png";
                    break;

                case (int)ProTracFunctions.Applications.vaporCompensation:
                    picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo);

                    picture = "PgPRO_Hintergrundstrahlung_VaporComp" + picExt + ".png";
                    break;

                case (int)ProTracFunctions.Applications.weighScaleSumSlave:
                    picExt = "";
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            picExt = "_Fiber";
                            break;
                    }

                    picture = "PgPRO_Hintergrundstrahlung_WeighScale_SummSlave" + picExt + ".png";
                    break;
            }

            return picture;
        }
        #endregion

        #region ProTracNullRate
        [DtmFunctionAttribute("PictureGeneratorProTracNullRate")]
        public static string PictureGeneratorProTracNullRate(InstanceVariables instData)
        {
            // instData is read without a null check. The result depends only on the device number.
            String picture = "PgPRO_ZeroRate_WeighScale.png";
            String picExt = "";
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);

            // Only fiber device numbers get a suffix. The default assignment above is always
            // replaced.
            switch (subDeviceType.DeviceTypeNo)
            {
                case "200":
                case "223":
                case "201":
                case "222":
                    picExt = "_Fiber";
                    break;
            }

            // Example: device 201 gives PgPRO_ZeroRate_WeighScale_Fiber.png, and any other device
            // gives PgPRO_ZeroRate_WeighScale.png.
            picture = "PgPRO_ZeroRate_WeighScale" + picExt + ".png";

            return picture;
        }
        #endregion

        #region ProTracSensorSelection
        [DtmFunctionAttribute("PictureGeneratorProTracSensorSelection")]
        public static String PictureGeneratorProTracSensorSelection(InstanceVariables instData, String selectedItem)
        {
            // SubDeviceType is parsed before the selection is checked, so instData is read even
            // for an unknown selection.
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            String picExt = "";
            String picture = "";

            ProTracFunctions p;

            // An unknown selection returns an empty string.
            switch (selectedItem)
            {
                // selectedItem is compared as text with names spelled like the Applications
                // members. PictureGeneratorProTracApplication instead parses its selectedItem as
                // an integer.
                case "xRayAlarm":
                    p = new ProTracFunctions();
                    picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo);

                    picture = "PgPRO_ADJ_XRay" + picExt + ".png";
                    break;

                case "vaporCompensation":
                    // The vapour compensation picture always uses _MT31, whatever the device
                    // number is.
                    picExt = "_MT31";

                    picture = "PgPRO_APP_VaporComp" + picExt + ".png";
                    break;

                case "stdSlave":
                    // Device numbers not listed here, including 206 and 207, leave the suffix
                    // empty.
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "203":
                        case "210":
                            {
                                picExt = "_MT31";
                                break;
                            }

                        case "204":
                        case "209":
                        case "197":
                        case "196":
                            {
                                picExt = "_MT32";
                                break;
                            }

                        case "202":
                        case "211":
                            {
                                picExt = "_ST31";
                                break;
                            }

                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            {
                                picExt = "_FT31";
                                break;
                            }
                    }
                    // Example: device 204 gives PgPRO_Istwertkorrektur_automatisch_MT32.png, and
                    // device 206 gives the name with no suffix.
                    picture = "PgPRO_Istwertkorrektur_automatisch" + picExt + ".png";
                    break;

                // Fiber numbers get a fixed _Fiber name. Every other device number gets the plain
                // summation level name.
                case "summationSlave":
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":

                            //Tag183
                            picture = "PgPRO_APP_Level_Summ_Fiber.png";

                            break;

                        default:
                            picture = "PgPRO_APP_Level_Summ.png";
                            break;
                    }
                    break;
                // Weigh-scale summation slave uses the same fiber split as summation slave, with
                // weigh-scale names.
                case "weighScaleSumSlave":
                    switch (subDeviceType.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":

                            //Tag183
                            picture = "PgPRO_APP_WeighScale_SummSlave_Fiber.png";

                            break;

                        default:
                            picture = "PgPRO_APP_WeighScale_SummSlave.png";
                            break;
                    }
                    break;

            }

            return picture;
        }
        #endregion

        #region ProTracStandardization
        [DtmFunctionAttribute("PictureGeneratorProTracStandardization")]
        public static string PictureGeneratorProTracStandardization(InstanceVariables instData)
        {
            // The manual 7xxxx picture is returned for every application except density. instData
            // is read without a null check.
            String picture = "PgPRO_Istwertkorrektur_Manuell_7xxxx.png";
            String picExt = "";

            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ProTracFunctions p = new ProTracFunctions();
            int appType = instData.GetVariable("ApplicationTypeSel").ValueInt;

            // Only density gets its own picture. Every other application keeps the manual default.
            switch (appType)
            {
                case (int)ProTracFunctions.Applications.density:
                    // Example: a density device whose standard extension is _Fiber gives
                    // PgPRO_Istwertkorrektur_Density_Manuell_Fiber.png.
                    picExt = p.GetStandardPicExtFromDevType(subDeviceType.DeviceTypeNo);

                    picture = "PgPRO_Istwertkorrektur_Density_Manuell" + picExt + ".png";

                    break;

            }

            return picture;
        }
        #endregion

        #region RelaisProTrac
        [DtmFunctionAttribute("PictureGeneratorRelaisProTrac")]
        public static string PictureGeneratorRelaisProTrac(InstanceVariables instData)
        {
            // The empty string is the result for any relay value not listed below.
            String picture = "";

            // Unmapped relay values return an empty string.
            switch (instData.GetVariable("RelayValueSel").ValueInt)
            {
                // Relay values are matched against the RelayValueSelEnum members cast to int.
                case (int)ZALVAREN.EddDtmSuite.Runtime.Variables.types.ProTrac.RelayValueSelEnum.device_failure:
                    picture = "PgPRO_StoermeldeRelais_Device.png";
                    break;

                case (int)ZALVAREN.EddDtmSuite.Runtime.Variables.types.ProTrac.RelayValueSelEnum.Temp_alarm:
                    picture = "PgPRO_StoermeldeRelais_Temp.png";
                    break;

                // The cts, ctt and ct alarms share one picture.
                case (int)ZALVAREN.EddDtmSuite.Runtime.Variables.types.ProTrac.RelayValueSelEnum.cts_alarm:
                case (int)ZALVAREN.EddDtmSuite.Runtime.Variables.types.ProTrac.RelayValueSelEnum.ctt_alarm:
                case (int)ZALVAREN.EddDtmSuite.Runtime.Variables.types.ProTrac.RelayValueSelEnum.ct_alarm:

                    picture = "PgPRO_StoermeldeRelais_cts.png";
                    break;
            }

            return picture;
        }
        #endregion

        #region SchleichmengeDIF

        //'Linearisation_Picture_BI
        [DtmFunctionAttribute("PictureGeneratorSchleichmengeDIF")]
        public static String PictureGeneratorSchleichmengeDIF(InstanceVariables instData)
        {
            // Same logic as PictureGeneratorLowFlowSupBar80 with PgDF names. Only type 10 changes
            // the result, and type 3 assigns the default again.
            String picture = "PgDF_Schleichmenge.png";
            if (instData != null)
            {
                if (instData.GetVariable("LinearisationTypeSel").ValueInt == 3)
                {
                    //Level
                    picture = "PgDF_Schleichmenge.png";
                }
                else if (instData.GetVariable("LinearisationTypeSel").ValueInt == 10)
                {
                    //Bilinear
                    picture = "PgDF_Schleichmenge_BI.png";
                }
            }
            return picture;
        }
        #endregion
        #region Totalizer
        /// <summary>
        /// This method has no DtmFunction attribute. It is reached through the wrappers below,
        /// which pass the variable name to read. Unmapped count modes keep leer.bmp.
        /// </summary>
        public static String PictureGeneratorTotalizer(InstanceVariables instData, String parameter)
        {
            //'ApplicationSettingsBar80_Picture
            String picture = "leer.bmp";
            if (instData != null)
            {
                // Example: a count mode of 1 gives PgBR_Totalize_PosNeg_8xxxx.png, and 3 keeps
                // leer.bmp. Null instData also keeps leer.bmp.
                switch (instData.GetVariable(parameter).ValueInt)
                {
                    case 0: //'ABSOLUTE_COUNTING'
                        {
                            picture = "PgBR_Totalize_Absolute_8xxxx.png";
                            break;
                        }
                    case 1: //'POSITIVE_NEGATIVE_COUNTING'
                        {
                            picture = "PgBR_Totalize_PosNeg_8xxxx.png";
                            break;
                        }
                    case 2: //'POSITIVE_COUNTING'
                        {
                            picture = "PgBR_Totalize_Pos_8xxxx.png";
                            break;
                        }
                }
            }
            return picture;
        }

        /// <summary>
        /// The complete and partial totalizers differ only in the variable name they pass to the
        /// shared generator.
        /// </summary>
        [DtmFunctionAttribute("PictureGeneratorTotalizerComplete")]
        public static String PictureGeneratorTotalizerComplete(InstanceVariables instData)
        {
            return PictureGeneratorTotalizer(instData, "CountDirectionComplete");
        }

        [DtmFunctionAttribute("PictureGeneratorTotalizerPart")]
        public static String PictureGeneratorTotalizerPart(InstanceVariables instData)
        {
            return PictureGeneratorTotalizer(instData, "CountDirectionPart");
        }


        /// <summary>
        /// Totalizer 1 and totalizer 2 on Bar80 read their own count-mode variables but use the
        /// same three pictures.
        /// </summary>
        [DtmFunctionAttribute("PictureGeneratorTotalizer1Bar80")]
        public static String PictureGeneratorTotalizer1Bar80(InstanceVariables instData)
        {
            return PictureGeneratorTotalizer(instData, "ConfigTotalizer1_CountMode");
        }

        [DtmFunctionAttribute("PictureGeneratorTotalizer2Bar80")]
        public static String PictureGeneratorTotalizer2Bar80(InstanceVariables instData)
        {
            return PictureGeneratorTotalizer(instData, "ConfigTotalizer2_CountMode");
        }
        #endregion
        #region DisplayDis80
        [DtmFunctionAttribute("PictureGeneratorDisplayDis80")]
        public static string PictureGeneratorDisplayDis80(InstanceVariables instData)
        {
            // instData is read without a null check. Example: 10004 gives PgDIS_DIS_View4.png.
            String pageName = "";
            // Unlike the P3 display, an unknown page id here returns an empty string rather than a
            // picture name.
            switch (instData.GetVariable("PlicscomPageIdSel").ValueInt)
            {
                case 10002:
                    {
                        pageName = "PgDIS_DIS_View2.png";
                        break;
                    }
                case 10001:
                    {
                        pageName = "PgDIS_DIS_View1.png";
                        break;
                    }
                case 10003:
                    {
                        pageName = "PgDIS_DIS_View3.png";
                        break;
                    }
                case 10004:
                    {
                        pageName = "PgDIS_DIS_View4.png";
                        break;
                    }
                case 10005:
                    {
                        pageName = "PgDIS_DIS_View5.png";
                        break;
                    }
            }
            return pageName;
        }
        #endregion

        #region Current
        /// <summary>
        /// currentOutput "2" reads the second analog channel. Any other value reads the main
        /// output.
        /// </summary>
        public static String PictureGeneratorStromP3(InstanceVariables instData, String currentOutput)
        {
            String pictureName = "PgXX_Current_Grid.png";
            // The main-output values are read even when the second channel is requested. For
            // channel 2 they are then overwritten.
            int loopCurrentMode = instData.GetVariable("LoopCurrentMode").ValueInt;
            int outputType = instData.GetVariable("MainCurrentOutput_Configuration_GradientType").ValueInt;

            // This is an exact string comparison, so "02" or null read the main output.
            if (currentOutput == "2")
            {
                loopCurrentMode = instData.GetVariable("AnalogChannel2_LoopCurrentMode").ValueInt;
                outputType = instData.GetVariable("AnalogChannel2_CurrentOutputData_GradientType").ValueInt;
            }

            // Loop current mode 0 shows the fixed-current picture regardless of the gradient type.
            // Unknown gradient types show the grid picture.
            if (loopCurrentMode == 0)
                pictureName = "PgXX_Current_Fixed_Grau.png";
            else
            {

                // Example: loop mode 1 with gradient 2 gives PgXX_Current_20_4_20_Grau.png, and
                // gradient 4 keeps the grid picture.
                switch (outputType)
                   {
                        case 0:
                            {
                                pictureName = "PgXX_Current_4_20_Grau.png";
                                break;
                            }
                        case 1:
                            {
                                pictureName = "PgXX_Current_20_4_Grau.png";
                                break;
                            }
                        case 2:
                            {
                                pictureName = "PgXX_Current_20_4_20_Grau.png";
                                break;
                            }
                        case 3:
                            {
                                pictureName = "PgXX_Current_4_20_4_Grau.png";
                                break;
                            }
                    }
            }
            return pictureName;
        }

        /// <summary>
        /// The bar, flex and FMCW wrappers each pass "1" or "2". They read the same variable names
        /// and differ only in their registered function name.
        /// </summary>
        [DtmFunctionAttribute("PictureGeneratorStromBarP3")]
        public static String PictureGeneratorStromBarP3(InstanceVariables instData)
        {
            return PictureGeneratorStromP3(instData, "1");
        }

        [DtmFunctionAttribute("PictureGeneratorStromAusgang2BarP3")]
        public static String PictureGeneratorStromAusgang2BarP3(InstanceVariables instData)
        {
            return PictureGeneratorStromP3(instData, "2");
        }

        [DtmFunctionAttribute("PictureGeneratorStromFlexP3")]
        public static String PictureGeneratorStromFlexP3(InstanceVariables instData)
        {
            return PictureGeneratorStromP3(instData, "1");
        }

        [DtmFunctionAttribute("PictureGeneratorStromAusgang2FlexP3")]
        public static String PictureGeneratorStromAusgang2FlexP3(InstanceVariables instData)
        {
            return PictureGeneratorStromP3(instData, "2");
        }

        [DtmFunctionAttribute("PictureGeneratorStromFmcw")]
        public static String PictureGeneratorStromFmcw(InstanceVariables instData)
        {
            return PictureGeneratorStromP3(instData, "1");
        }

        [DtmFunctionAttribute("PictureGeneratorStromAusgang2Fmcw")]
        public static String PictureGeneratorStromAusgang2Fmcw(InstanceVariables instData)
        {
            return PictureGeneratorStromP3(instData, "2");
        }

        [DtmFunctionAttribute("PictureGeneratorStromPulsP3")]
        public static String PictureGeneratorStromPulsP3(InstanceVariables instData)
        {
            String strPictureName = "PgXX_Current_Grid.png";

            int loopCurrentMode = instData.GetVariable("LoopCurrentMode").ValueInt;
            // CurrentModeSel takes the place of the gradient-type variable read by
            // PictureGeneratorStromP3. Example: loop mode 1 with mode 1 gives
            // PgXX_Current_20_4_Grau.png.
            int modeSel = instData.GetVariable("CurrentModeSel").ValueInt;

            if (loopCurrentMode == 0)
                strPictureName = "PgXX_Current_Fixed_Grau.png";
            else
            {
                // Only modes 0 and 1 are mapped for this device. Any other mode keeps the grid
                // picture.
                switch (modeSel)
                {
                    case 0:
                        {
                            strPictureName = "PgXX_Current_4_20_Grau.png";
                            break;
                        }
                    case 1:
                        {
                            strPictureName = "PgXX_Current_20_4_Grau.png";
                            break;
                        }
                }
            }
            //Tag178

            return strPictureName;

        }



        [DtmFunctionAttribute("StromAusgang")]
        public static string StromAusgang(InstanceVariables instData, DtmContext context)
        {
            // Starts as null, so with HART off an unmapped mode returns null rather than a picture
            // name.
            String strPictureName = null;

            // A missing HartAddress variable counts as HART off. A non-zero address fixes the
            // current, which is why the fixed picture is used.
            bool isHartOn = false;

            // CurrentModeSel is read before the HART check, so it must exist even when the HART
            // branch decides the result.
            int modeSel = instData.GetVariable("CurrentModeSel").ValueInt;
            InstanceVariable ha = instData.GetVariable("HartAddress");
            if (ha != null)
                isHartOn = (ha.ValueInt != 0);


            if (isHartOn)
                strPictureName = "PgXX_Current_Fixed_Grau.png";
            else
            {

                // These are device-specific mode codes, not the 0–3 codes used above. Any other
                // code returns null.
                switch (modeSel)
                {
                    // Example: mode 33 with HART address 0 gives PgXX_Current_4_20_Grau.png.
                    case 34:
                        {
                            strPictureName = "PgXX_Current_0_20_Grau.png";
                            break;
                        }
                    case 33:
                        {
                            strPictureName = "PgXX_Current_4_20_Grau.png";
                            break;
                        }
                    case 35:
                        {
                            strPictureName = "PgXX_Current_20_4_Grau.png";
                            break;
                        }
                    case 36:
                        {
                            strPictureName = "PgXX_Current_20_0_Grau.png";
                            break;
                        }
                    case 39:
                        {
                            strPictureName = "PgXX_Current_20_4_20_Grau.png";
                            break;
                        }
                    case 40:
                        {
                            strPictureName = "PgXX_Current_4_20_4_Grau.png";
                            break;
                        }
                }
            }
            return strPictureName;
        }
        #endregion

        #endregion

        #region Linearisation

        #region Barinearisierung
        [DtmFunctionAttribute("LinearisierungBar80")]
        public static String LinearisierungBar80(InstanceVariables instData, DtmContext context)
        {
            // Types of 128 and above return null. Below 128, both branches have a default case, so
            // a name is always assigned.
            String strPictureName = null;

            InstanceVariable linearisation = instData.GetVariable("LinearisationTypeSel");
            // Linearisation values of 128 and above produce no picture, and the method returns
            // null. Callers must handle a null name.
            if (linearisation.ValueInt < 128)
            {
                // The helper objects are built only for types below 128, so the higher range never
                // queries isElDif or isDif.
                DtmMethodArgument dtmArguments = new DtmMethodArgument(instData, context, null);
                P3BarFunctions p3BarFunctions = new P3BarFunctions();
                bool isElDif = p3BarFunctions.IsElDif(dtmArguments);
                bool isDif = p3BarFunctions.IsDif(dtmArguments);

                // Differential and non-differential devices share names for types 3, 9 and 10 but
                // differ for 0, 1 and 2. Types 5, 6 and 8 are mapped only on non-differential
                // devices.
                if (isDif)
                {
                    // The switch compares the text form of the value. A case only matches if
                    // ValueStr renders the number as plain decimal, with no padding.
                    switch (linearisation.ValueStr)
                    {
                        case "0": //LIN_TYPE_TAB_LINEAR
                            {
                                // Type 0 with application 5 gives the linear grey picture. Any
                                // other application gives the level grey picture.
                                if (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
                                    strPictureName = "PgBr_LIN_8xxxx_Linear_Grau.png";
                                else
                                    strPictureName = "PgBr_LIN_8xxxx_Level_Grau.png";
                                break;
                            }
                        case "1": //LIN_TYPE_LEGENDER_ZYLINDER
                            {
                                strPictureName = "PgBr_LIN_Level_8xxxx_LiegenderRundtank_Grau.png";
                                break;
                            }
                        case "2": //LIN_TYPE_KUGELTANK
                            {
                                strPictureName = "PgBr_LIN_Level_8xxxx_Kugeltank_Grau.png";
                                break;
                            }
                        case "3": //LIN_TYPE_RECH_BODENTANK
                            {
                                strPictureName = "PgBr_LIN_8xxxx_Rad_Grau.png";
                                break;
                            }
                        case "9": //LIN_TYPE_BILINEAR
                            {
                                strPictureName = "PgBr_LIN_8xxxx_BiLinear_Grau.png";
                                break;
                            }
                        case "10": //LIN_TYPE_BIRADTANK
                            {
                                strPictureName = "PgBr_LIN_8xxxx_BiRad_Grau.png";
                                break;
                            }
                        // Unlisted curve types, such as 4, 5 or 8 on a differential device, fall
                        // back to a picture without a diagram. Whether it is the flow variant or
                        // the level variant depends on whether the active application is 5.
                        default:
                            {
                                if (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
                                    strPictureName = "PgBr_LIN_8xxxx_Linear_OhneDiagramm.png";
                                else
                                    strPictureName = "PgBr_LIN_Level_8xxxx_Kugeltank_OhneDiagramm.png";

                                break;
                            }

                    }
                }
                else
                {
                    switch (linearisation.ValueStr)
                    {
                        case "0": //LIN_TYPE_TAB_LINEAR
                            {
                                // Type 0 with application 5 gives the same linear grey picture as
                                // on differential devices. Otherwise it gives the 5xx8x linear
                                // picture.
                                if(instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
                                    strPictureName = "PgBr_LIN_8xxxx_Linear_Grau.png";
                                else
                                    strPictureName = "PgBR_LIN_5xx8x_Linear.png";
                                break;
                            }
                        case "1": //LIN_TYPE_LEGENDER_ZYLINDER
                            {
                                // Types 1 and 2 both give the Kugeltank_OhneDiagramm name on
                                // non-differential devices.
                                strPictureName = "PgBR_LIN_5xx8x_Kugeltank_OhneDiagramm.png";
                                break;
                            }
                        case "2": //LIN_TYPE_KUGELTANK
                            {
                                strPictureName = "PgBR_LIN_5xx8x_Kugeltank_OhneDiagramm.png";
                                break;
                            }
                        case "3": //LIN_TYPE_RECH_BODENTANK
                            {
                                strPictureName = "PgBr_LIN_8xxxx_Rad_Grau.png";
                                break;
                            }
                        case "5": //LIN_TYPE_VENIRI
                            {
                                strPictureName = "PgBR_LIN_5xx8x_Venturi_Korrektur.png";
                                break;
                            }
                        case "6": //LIN_TYPE_PARSHALL
                            {
                                strPictureName = "PgBR_LIN_5xx8x_Palmer_Korrektur.png";
                                break;
                            }
                        case "8": //LIN_TYPE_TRIANGLE
                            {
                                strPictureName = "PgBR_LIN_5xx8x_VNotch_Korrektur.png";
                                break;
                            }
                        case "9": //LIN_TYPE_BILINEAR
                            {
                                strPictureName = "PgBr_LIN_8xxxx_BiLinear_Grau.png";
                                break;
                            }
                        case "10": //LIN_TYPE_BIRADTANK
                            {
                                strPictureName = "PgBr_LIN_8xxxx_BiRad_Grau.png";
                                break;
                            }
                        // Application 5 takes the electronic-differential picture first. Only when
                        // isElDif is false does it fall through to the Venturi picture without a
                        // diagram.
                        default:
                            {
                                //Tag200
                                if (isElDif && instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
                                    strPictureName = "PgBr_LIN_8xxxx_Linear_OhneDiagramm.png";
                                else if (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
                                    strPictureName = "PgBR_LIN_5xx8x_Venturi_Korrektur_OhneDiagramm.png";
                                else
                                    strPictureName = "PgBR_LIN_5xx8x_Kugeltank_OhneDiagramm.png";
                                break;
                            }
                    }
                }
            }
            return strPictureName;
        }

        #endregion

        #region FlexP2
        [DtmFunctionAttribute("LinearisierungFlex80")]
        public static String LinearisierungFlex80(InstanceVariables instData, DtmContext context)
        {
            String strPictureName = null;

            // instData and LinearisationTypeSel are read directly, so both must be present.
            InstanceVariable linearisation = instData.GetVariable("LinearisationTypeSel");             
            // As with the pressure version, types of 128 and above give a null name.
            if (linearisation.ValueInt < 128)
            {                
                // linFunction is assigned in every case, including the default, so C# definite
                // assignment holds before the concatenation.
                String linFunction;
                String measType = "FX";
                String deviceType = "3x08x";                
                               
                // Type strings missing from the switch, such as 4 or 7, map to
                // Kugeltank_OhneDiagramm.
                switch (linearisation.ValueStr)
                {
                    case "0": //LIN_TYPE_TAB_LINEAR
                        {
                            linFunction = "Linear";
                            break;

                        }
                    case "1": //LIN_TYPE_LEGENDER_ZYLINDER
                        {
                            linFunction = "LiegenderRundtank";
                            break;
                        }
                    case "2": //LIN_TYPE_KUGELTANK
                        {
                            linFunction = "Kugeltank";
                            break;
                        }
                    case "3": //LIN_TYPE_RECH_BODENTANK
                        {
                            linFunction = "Rad";

                            break;
                        }
                    case "5": //LIN_TYPE_VENIRI
                        {
                            linFunction = "Venturi";
                            break;
                        }
                    case "6": //LIN_TYPE_PARSHALL
                        {
                            linFunction = "Palmer";
                            break;
                        }
                    case "8": //LIN_TYPE_TRIANGLE
                        {
                            linFunction = "VNotch";
                            break;
                        }
                    case "9": //LIN_TYPE_BILINEAR
                        {
                            linFunction = "BiLinear";
                            break;
                        }
                    case "10": //LIN_TYPE_BIRADTANK
                        {
                            linFunction = "BiRad";
                            break;
                        }
                    default:
                        {
                            linFunction = "Kugeltank_OhneDiagramm";
                            break;
                        }
                }

                // The name is built as Pg + FX + _LIN_ + 3x08x + _ + function. For example, type
                // "2" gives PgFX_LIN_3x08x_Kugeltank.png.
                strPictureName = "Pg" + measType + "_LIN_" + deviceType + "_" + linFunction + ".png";
            }
            return strPictureName;
        }
        #endregion

        #region P3FMCW
        [DtmFunctionAttribute("LinearisierungFmcw")]
        public static String LinearisierungFmcw(InstanceVariables instData, DtmContext context)
        {
            String strPictureName = null;
            // Reads LinarizationCurve_CurveType, not the LinearisationTypeSel used by the other
            // linearisation generators.
            InstanceVariable linearisation = instData.GetVariable("LinarizationCurve_CurveType");

            //Tag190
            if (linearisation.ValueInt < 128)
            {
            String strMeasType = "PS";
            String strDvType = "1x169";
            String strFuncName;

            // Only type 0 overlaps with the tank table of the other generators, and 11 to 13 occur
            // only here. Example: 13 gives PgPS_LIN_1x169_quad_schraeg.png, and 4 gives
            // Linear_OhneDiagramm.
            switch (linearisation.ValueStr)
            {
                case "0": //LIN_TYPE_STANDARD
                    strFuncName = "Linear_Grau";
                    break;
                case "11": //LIN_TYPE_CONIC
                    strFuncName = "zyl_konisch";
                    break;
                case "12": //LIN_TYPE_4SIDED_PYRAMID
                    strFuncName = "quad_pyramide";
                    break;
                case "13": //LIN_TYPE_4SIDED_TANK
                    strFuncName = "quad_schraeg";
                    break;
                case "128": //LIN_TYPE_FREE
                    strFuncName = "FreiProgrammierbar";
                    break;
                default:
                    strFuncName = "Linear_OhneDiagramm";
                    break;
            }

                // For example, type "11" gives PgPS_LIN_1x169_zyl_konisch.png.
                strPictureName = "Pg" + strMeasType + "_LIN_" + strDvType + "_" + strFuncName + ".png";
            }
            return strPictureName;
        }
        #endregion

        #region P3
        [DtmFunctionAttribute("Linearisierung")]
        public static String Linearisierung(InstanceVariables instData, DtmContext context, String pictureType)
        {
            // The sub-device id is parsed from the SubDeviceType variable. Its MeasType, Plattform
            // and DeviceTypeNo choose the branch and the extension.
            ZalvarenSubDeviceId subDeviceType = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            InstanceVariable linearisation = instData.GetVariable("LinearisationTypeSel");

            // TypePictureNameKey supplies the family prefix only in the generic branch. The
            // differential branches build complete names without it.
            String picture = subDeviceType.TypePictureNameKey;

            String picName = null;
            // Default extension. A measuring type missing from the extension switch, such as fmcw,
            // keeps 1x06x.
            String picExt = "1x06x";
            String linFunction = "Linear";

            // Any linearisation of 128 or above leaves picName null.
            if (linearisation.ValueInt < 128)
            {

                // Differential devices with application 2 use complete file names from the switch.
                // An unlisted curve keeps the initial value "Linear", which gives Linear.png.
                if (subDeviceType.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif && instData.GetVariable("ApplicationTypeSel").ValueInt == 2)
                {
                    // Example: type 9 gives PgBr_Lin_8xxxx_BiLinear.png, and type 1 gives
                    // Linear.png.
                    switch (linearisation.ValueStr)
                    {
                        case "0": //LIN_TYPE_TAB_LINEAR
                            {
                                linFunction = "PgBr_Lin_8xxxx_linear";
                                break;
                            }
                        case "3": //LIN_TYPE_RECH_BODENTANK
                            {
                                linFunction = "PgBr_Lin_8xxxx_Rad";
                                break;
                            }
                        case "9": //LIN_TYPE_BILINEAR
                            {
                                linFunction = "PgBr_Lin_8xxxx_BiLinear";
                                break;
                            }
                        case "10": //LIN_TYPE_BIRADTANK
                            {
                                linFunction = "PgBr_Lin_8xxxx_BiRad";
                                break;
                            }
                    }
                    // The differential application-2 name is the function string plus .png, with
                    // no prefix or extension added.
                    picName = linFunction + ".png";
                }
                else if (subDeviceType.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif && instData.GetVariable("ApplicationTypeSel").ValueInt == 1)
                {
                    // For application 1, an unlisted type keeps PgBr_Lin_8xxxx_DIFF, while type 0
                    // uses the uppercase LIN spelling.
                    linFunction = "PgBr_Lin_8xxxx_DIFF";

                    switch (linearisation.ValueStr)
                    {
                        case "0": //LIN_TYPE_TAB_LINEAR
                            {
                                linFunction = "PgBr_LIN_8xxxx_DIFF";
                                break;
                            }
                        case "1": //LIN_TYPE_LEGENDER_ZYLINDER
                            {
                                linFunction = "PgBr_LIN_8xxxx_DIFF_liegenderRundtank";
                                break;
                            }
                        case "2": //LIN_TYPE_KUGELTANK
                            {
                                linFunction = "PgBr_LIN_8xxxx_DIFF_Kugeltank";
                                break;
                            }
                    }
                    picName = linFunction + ".png";
                }
                else if (subDeviceType.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif && instData.GetVariable("ApplicationTypeSel").ValueInt == 0) //Level
                {
                    // For application 0, an unlisted type keeps the initial value "Linear", which
                    // gives Linear.png.
                    switch (linearisation.ValueStr)
                    {
                        case "0": //LIN_TYPE_TAB_LINEAR
                            {
                                linFunction = "PgBr_Lin_8xxxx_Level";
                                break;
                            }
                        case "1": //LIN_TYPE_LEGENDER_ZYLINDER
                            {
                                linFunction = "PgBr_Lin_Level_8xxxx_LiegenderRundtank";
                                break;
                            }
                        case "2": //LIN_TYPE_KUGELTANK
                            {
                                linFunction = "PgBr_Lin_Level_8xxxx_Kugeltank";
                                break;
                            }
                    }
                    picName = linFunction + ".png";

                }
                else
                {
                    // Reached by every non-barDif device and by barDif devices whose application
                    // is not 0, 1 or 2. The latter take the 8xxxx extension below.
                    linFunction = "";
                    // Unlisted types such as 4 fall back to Linear through the default branch.
                    switch (linearisation.ValueStr)
                    {
                        case "0":
                            {
                                linFunction = "Linear";
                                break;
                            }
                        case "1":
                            {
                                linFunction = "LiegenderRundtank";
                                break;
                            }
                        case "2":
                            {
                                linFunction = "Kugeltank";
                                break;
                            }
                        case "3":
                            {
                                linFunction = "Rad";
                                break;
                            }
                        case "5":
                            {
                                linFunction = "Venturi";
                                break;
                            }
                        case "6":
                            {
                                linFunction = "Palmer";
                                break;
                            }
                        case "8":
                            {
                                linFunction = "VNotch";
                                break;
                            }
                        case "9":
                            {
                                linFunction = "BiLinear";
                                break;
                            }
                        case "10":
                            {
                                linFunction = "BiRad";
                                break;
                            }
                        default:
                            {
                                linFunction = "Linear";
                                break;
                            }
                    }

                    // The extension is chosen after the function name, so checks below can look at
                    // linFunction.
                    switch (subDeviceType.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                            {
                                picExt = "1x06x";
                                break;
                            }
                        case ZalvarenSubDeviceId.MeasuringTypes.son:
                            {
                                picExt = "2x06x";
                                break;
                            }
                        case ZalvarenSubDeviceId.MeasuringTypes.flex:
                            {
                                // The platform comes from the parsed SubDeviceType, not from the
                                // context.
                                if (subDeviceType.Plattform == "P3")
                                {
                                    picExt = "3x08x";
                                    // On the P3 platform, the assistant gets a variant without a
                                    // diagram. The suffix is added after the function name, so it
                                    // must come after the function switch above.
                                    if (pictureType == "Assistant")
                                        linFunction += "_OhneDiagramm";
                                }
                                else
                                    picExt = "3x06x";
                                break;
                            }
                        // Example: device 67 with type 1 gives extension 5x066, while device 67
                        // with type 5 keeps 5x06x.
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                        case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                            {
                                picExt = "5x06x";
                                // Device 150 overrides the generic pressure extension. Devices 66
                                // and 67 are checked afterwards, so their extension wins if both
                                // could apply.
                                if (subDeviceType.DeviceTypeNo == "150")
                                    picExt = "5x150";
                                //Tag94
                                if (subDeviceType.DeviceTypeNo == "66" || subDeviceType.DeviceTypeNo == "67")
                                {
                                    // Tag94: devices 66 and 67 have their own pictures only for
                                    // linear, lying cylinder and sphere. All other functions keep
                                    // 5x06x.
                                    if (linFunction == "Linear" || linFunction == "LiegenderRundtank" || linFunction == "Kugeltank")
                                        picExt = "5x066";
                                }

                                break;
                            }
                        // barDif devices that reach this branch get 8xxxx with the generic
                        // function name, for example _LIN_8xxxx_BiRad for type 10.
                        case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                            {
                                picExt = "8xxxx";
                                break;
                            }
                        case ZalvarenSubDeviceId.MeasuringTypes.cap:
                            {
                                picExt = "6x06x";
                                break;
                            }
                    }

                    // The name is built as Pg + TypePictureNameKey + _LIN_ + extension + _ +
                    // function. For example, for a key of BR with extension 5x150 and type "2", it
                    // gives PgBR_LIN_5x150_Kugeltank.png.
                    picName = "Pg" + picture + "_LIN_" + picExt + "_" + linFunction + ".png";
                }
            }
            return picName;
        }
        #endregion

        #endregion
    }
}
