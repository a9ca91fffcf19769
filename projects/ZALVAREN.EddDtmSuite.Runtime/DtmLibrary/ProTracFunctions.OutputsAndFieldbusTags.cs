/*
 * Holds client-side device functions for configuring outputs, adjustment limits, fieldbus
 * function-block tags and trend recording. Each public method reads named instance variables
 * through the DtmMethodArgument, and some also write them, so variable names are assembled from
 * strings such as an application prefix or a function-block number. The two adjustment validators
 * mirror each other: each checks its own value against the opposite bound and clears an invalid
 * status left on that bound. SplitTagDescriptor and the SetPaFbNTag methods convert in opposite
 * directions between a 32-character descriptor and two 16-character halves. The trend list
 * builders share one bit layout: a recorded value with mask 1 << n is offered as trigger value n.
 */
#pragma warning disable 0108,0162
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
  #pragma warning restore 0108,0162
  #region Using Directives
  using System;
  using System.Runtime.CompilerServices;
  using System.Xml;
  
  using ZALVAREN.EddDtmSuite.Runtime;
  using ZALVAREN.EddDtmSuite.Runtime.Text;
  
  #endregion
  
  /// <summary>
  ///   Functions that are executed by plics on the client
  /// </summary>
  public partial class ProTracFunctions:PlicsMethods
  {
    /// <summary>
    ///  outPutType is based on M08 3725 423F Protrac
    /// </summary>
    /// <param name="App">Application Type </param>
    /// <returns>true if two current outputs can be used</returns>
    [DtmFunction("")]
    [UsedVariables("")]
    [UsedFunctions("")]
    public bool IsCurrentOutput8to16(Applications App)
    {
      // Any application other than the two listed cases keeps false.
      bool isValid = false;
      // The result comes only from the application enum and reads no device variables, so callers
      // can use it before any variable is loaded.
      switch (App)
      {
        case Applications.pointLevel:
        case Applications.stdSlave:

          isValid = true;
          break;

      }

      return isValid;
    }

    /// <summary>
    /// Checks the entered max. adjustment value against its range and the min. value
    /// dependent on ApplicationTypeSel
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>true if the value is valid</returns>
    [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich")]
    [UsedFunctions("")]
    [UsedVariables("ApplicationTypeSel,DensityAdjustOutMin,LevelAdjustOutMin,WeighAdjustOutMin,DensityAdjustOutMax,LevelAdjustOutMax,WeighAdjustOutMax")]
    public virtual bool ValidationCheckAdjustOutMaxRange(DtmMethodArgument arg)
    {
      string physpara = "";
      // The selected application picks the variable prefix "Density", "Level" or "Weigh". An
      // application not listed leaves the prefix empty, so the names built below become plain
      // "AdjustOutMin" and "AdjustOutMax".
      switch ((Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
      {
        case Applications.pointLevel:
        case Applications.density:
        case Applications.xRayAlarm:
        case Applications.massFlow:
        case Applications.vaporCompensation:
        case Applications.stdSlave:

          physpara = "Density";
          break;
        case Applications.summationSlave:
        case Applications.level:
          physpara = "Level";
          break;
        case Applications.weighScaleSumSlave:
        case Applications.weighScale:
          physpara = "Weigh";
          break;
      }

      // The stored minimum is read before parsing, so the comparison below uses the value
      // currently held for the opposite bound.
      double minimum = arg.Variables.GetVariable(physpara + "AdjustOutMin").ValueDbl;

      double val = 0;
      bool isValid = true;
      try
      {
        // A parse failure is caught and only sets isValid to false, so unparsable input skips the
        // range and minimum checks and goes straight to the invalid branch.
        val = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
      }
      catch
      {
        isValid = false;
      }

      if (isValid)
      {
        RangeChecker rangeChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
        // The parsed number is turned back into a string for the range checker. Its result sets
        // isValid, but the two minimum comparisons below still run whether or not the range check
        // passed.
        isValid = rangeChecker.CheckRanges(arg.ParameterList.Items.GetItemByName(physpara + "AdjustOutMax"), val.ToString());

        // Equality is tested before the general >= test so that an equal value gets its own
        // message text. For example, with minimum 2.0 and input "2.0" text 3608 is returned; input
        // "1.5" falls through to text 2046.
        if (minimum == val)
        {
          arg.OutParameter = arg.Dictionary.Text("3608");
          return false;
        }
        // Both early returns leave the max variable's status untouched and only set OutParameter,
        // unlike the invalid branch further down.
        if (minimum >= val)
        {
          arg.OutParameter = arg.Dictionary.Text("2046");
          return false;
        }
      }
      // Reached only when parsing and the range check passed and the value is strictly above the
      // minimum.
      if (isValid)
      {
        arg.Variables.GetVariable(physpara + "AdjustOutMax").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
        // If the minimum had been marked invalid, for example by a rejected earlier min entry, it
        // is written back with its own stored value and marked valid. The now-valid maximum
        // resolves the conflict.
        if (arg.Variables.GetVariable(physpara + "AdjustOutMin").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified)
        {
          arg.Variables.GetVariable(physpara + "AdjustOutMin").ValueDbl = minimum;
          arg.Variables.GetVariable(physpara + "AdjustOutMin").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
        }
        return true;
      }
      else
      {
        // Parse or range failures mark the max variable invalidModified. The min validator later
        // looks for this status so it can restore the max.
        arg.Variables.GetVariable(physpara + "AdjustOutMax").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;
        return false;
      }

    }

    /// <summary>
    /// Checks the entered min. adjustment value against its range and the max. value
    /// dependent on ApplicationTypeSel
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>true if the value is valid</returns>
    [DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich")]
    [UsedFunctions("")]
    [UsedVariables("ApplicationTypeSel,DensityAdjustOutMax,LevelAdjustOutMax,WeighAdjustOutMax,DensityAdjustOutMin,LevelAdjustOutMin,WeighAdjustOutMin")]
    public virtual bool ValidationCheckAdjustOutMinRange(DtmMethodArgument arg)
    {
      string physpara = "";
      // Uses the same application-to-prefix mapping as the max validator, so both methods address
      // the same pair of variables.
      switch ((Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
      {
        case Applications.pointLevel:
        case Applications.density:
        case Applications.xRayAlarm:
        case Applications.massFlow:
        case Applications.vaporCompensation:
        case Applications.stdSlave:

          physpara = "Density";
          break;
        case Applications.summationSlave:
        case Applications.level:
          physpara = "Level";
          break;
        case Applications.weighScaleSumSlave:
        case Applications.weighScale:
          physpara = "Weigh";
          break;
      }

      // The maximum is read before the entered value is parsed and serves as the upper bound for
      // the new minimum.
      double maximum = arg.Variables.GetVariable(physpara + "AdjustOutMax").ValueDbl;

      double val = 0;
      bool isValid = true;
      try
      {
        val = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
      }
      catch
      {
        isValid = false;
      }

      if (isValid)
      {
        RangeChecker rangeChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
        isValid = rangeChecker.CheckRanges(arg.ParameterList.Items.GetItemByName(physpara + "AdjustOutMin"), val.ToString());

        // Equal to the maximum gives message 3608. Anything above it fails the next test and gives
        // 2046. For example, with maximum 10 the input 10 gives 3608, 12 gives 2046, and 8
        // proceeds.
        if (val == maximum)
        {
          arg.OutParameter = arg.Dictionary.Text("3608");
          return false;
        }

        // As in the max validator, these early returns do not change the min variable's status.
        if (val >= maximum)
        {
          arg.OutParameter = arg.Dictionary.Text("2046");
          return false;
        }
      }
      if (isValid)
      {
        arg.Variables.GetVariable(physpara + "AdjustOutMin").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
        // Mirrors the max validator: a maximum still flagged invalidModified is rewritten with its
        // stored value and set to validModified, now that a valid minimum below it exists.
        if (arg.Variables.GetVariable(physpara + "AdjustOutMax").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified)
        {
          arg.Variables.GetVariable(physpara + "AdjustOutMax").ValueDbl = maximum;
          arg.Variables.GetVariable(physpara + "AdjustOutMax").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified;

        }
        return true;
      }
      else
      {
        // Only parse or range failures reach here. The invalidModified status is what the max
        // validator checks to restore this variable.
        arg.Variables.GetVariable(physpara + "AdjustOutMin").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;
        return false;
      }

    }

    /// <summary>
    /// Splits TagDescriptor into 2 chars
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>True</returns>
    [DtmFunction("PaFb1: TagDescriptor muss auf PaFb1Tag0 u. PaFb1Tag1 aufgeteilt werden")]
    [UsedVariables("")]
    [UsedFunctions("SplitTagDescriptor")]
    public bool PostEditFb1TagDescriptor(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      // The PostEditFbNTagDescriptor wrappers differ only in the block number passed, which
      // SplitTagDescriptor uses to build every variable name.
      return SplitTagDescriptor(arg, "1");
    }

    /// <summary>
    /// Splits TagDescriptor into 2 chars
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>True</returns>
    [DtmFunction("PaFb2: TagDescriptor muss auf PaFb2Tag0 u. PaFb2Tag1 aufgeteilt werden")]
    [UsedVariables("")]
    [UsedFunctions("SplitTagDescriptor")]
    public bool PostEditFb2TagDescriptor(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      return SplitTagDescriptor(arg, "2");
    }

    /// <summary>
    /// Splits TagDescriptor into 2 chars
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>True</returns>
    [DtmFunction("PaFb3: TagDescriptor muss auf PaFb3Tag0 u. PaFb3Tag1 aufgeteilt werden")]
    [UsedVariables("")]
    [UsedFunctions("SplitTagDescriptor")]
    public bool PostEditFb3TagDescriptor(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      return SplitTagDescriptor(arg, "3");
    }

    /// <summary>
    /// Splits TagDescriptor into 2 chars
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>True</returns>
    [DtmFunction("PaFb1-3: TagDescriptor muss auf PaFb1-3Tag0 u. PaFb1-33Tag1 aufgeteilt werden")]
    [UsedVariables("PaFb1TagDescriptor,PaFb1Tag0,PaFb1Tag1,PaFb2TagDescriptor,PaFb2Tag0,PaFb2Tag1,PaFb3TagDescriptor,PaFb3Tag0,PaFb3Tag1")]
    [UsedFunctions("")]
    public bool SplitTagDescriptor(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg, string fbNr)
    {
      // Reads the full descriptor of block fbNr, for example "PaFb2TagDescriptor" for fbNr "2".
      string tagDescriptor = arg.Variables.GetVariable("PaFb" + fbNr + "TagDescriptor").ValueStr;
      // Padding with 32 spaces and cutting to 32 characters gives a fixed length. Short tags are
      // space-filled, long tags are truncated, and a null value concatenates as empty, so the
      // Substring calls below cannot run out of range.
      tagDescriptor += "                                ";
      tagDescriptor = tagDescriptor.Substring(0, 32);
      // The first 16 characters go to Tag0 and the next 16 to Tag1. For example "TANK1" becomes
      // Tag0 = "TANK1" plus 11 spaces and Tag1 = 16 spaces.
      arg.Variables.GetVariable("PaFb" + fbNr + "Tag0").ValueStr = tagDescriptor.Substring(0, 16);
      arg.Variables.GetVariable("PaFb" + fbNr + "Tag1").ValueStr = tagDescriptor.Substring(16, 16);
      // Both halves are flagged as changed offline so they are treated as edited values. The
      // method always returns true.
      arg.Variables.GetVariable("PaFb" + fbNr + "Tag0").SetOfflineChanged();
      arg.Variables.GetVariable("PaFb" + fbNr + "Tag1").SetOfflineChanged();
      return true;
    }
    
    /// <summary>
    /// PaFb1-3: PvScaleUnit
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>Units Index</returns>
    [DtmFunction("PaFb1: PvScaleUnit")]
    [UsedVariables("")]
    [UsedFunctions("PvScaleUnit")]
    public int PvScaleUnitFb1(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      // Each PvScaleUnitFbN wrapper passes its block number to the private PvScaleUnit lookup.
      return PvScaleUnit(arg, "1");
    }

    /// <summary>
    /// PaFb1-3: PvScaleUnit
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>Units Index</returns>
    [DtmFunction("PaFb2: PvScaleUnit")]
    [UsedVariables("")]
    [UsedFunctions("PvScaleUnit")]
    public int PvScaleUnitFb2(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      return PvScaleUnit(arg, "2");
    }

    /// <summary>
    /// PaFb1-3: PvScaleUnit
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>Units Index</returns>
    [DtmFunction("PaFb3: PvScaleUnit")]
    [UsedVariables("")]
    [UsedFunctions("PvScaleUnit")]
    public int PvScaleUnitFb3(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      return PvScaleUnit(arg, "3");
    }

    /// <summary>
    /// PaFb1-3: PvScaleUnit
    /// </summary>
    /// <param name="arg">arg</param>
    /// <param name="fbNr">fbNr</param>
    /// <returns>Units Index</returns>
    [DtmFunction("PaFb1-3: PvScaleUnit")]
    [UsedVariables("PaFb1Channel,PaFb2Channel,PaFb3Channel,Ch01ProcessValueUnit,Ch02DensityUnit,TempCompUnit,Ch05VolumetricFlowUnit,Ch06WeightUnit,Ch07BeltSpeedUnit,Ch10LoadUnit")]
    [UsedFunctions("")]
    int PvScaleUnit(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg, string fbNr)
    {
      // The block's channel is read as a string and compared with the decimal strings "1" to "10"
      // below.
      string fbChannel = arg.Variables.GetVariable("PaFb" + fbNr + "Channel").ValueStr;

      // The initial value is overwritten on every path of the switch, including the default case.
      int fbUnitIdx = 251;//n.a.
      // Channels 2 and 4 share the density unit variable, and channels 3 and 8 share TempCompUnit.
      // Channel 9 uses the constant 240 instead of a variable.
      switch (fbChannel)
      {
        case "1":
          fbUnitIdx = arg.Variables.GetVariable("Ch01ProcessValueUnit").ValueInt;
          break;
        case "2":
        case "4":
          fbUnitIdx = arg.Variables.GetVariable("Ch02DensityUnit").ValueInt;
          break;
        case "8":
        case "3":
          fbUnitIdx = arg.Variables.GetVariable("TempCompUnit").ValueInt;
          break;
        case "5":
          fbUnitIdx = arg.Variables.GetVariable("Ch05VolumetricFlowUnit").ValueInt;
          break;
        case "6":
          fbUnitIdx = arg.Variables.GetVariable("Ch06WeightUnit").ValueInt;
          break;
        case "7":
          fbUnitIdx = arg.Variables.GetVariable("Ch07BeltSpeedUnit").ValueInt;
          break;
        case "9":
          fbUnitIdx = 240;
          break;
        case "10":
          fbUnitIdx = arg.Variables.GetVariable("Ch10LoadUnit").ValueInt;
          break;
        // Any channel string not listed, including an empty one, returns the same 251 as the
        // initial value.
        default:
          fbUnitIdx = 251;
          break;
      }
      return fbUnitIdx;
    }

    /// <summary>
    /// For ProfibusMode of ProTrac selectable Bits
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>SelectionList</returns>
    [DtmFunction("Achtung: gilt nur für ProTrac, nicht für andere P2-Sensoren")]
    [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
    [DDExportableList()]
    [UsedVariables("")]
    [UsedFunctions("")]
    public SelectionList BitEnumProfibusMode(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      SelectionList selList = new SelectionList();
      // Item values 8, 16 and 128 are the single bits 3, 4 and 7, marked here as a bit
      // enumeration.
      selList.BitEnum = true;
      selList.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("3737")));
      selList.Items.Add(new SelctionListItem("16", arg.Dictionary.Text("3738")));
      selList.Items.Add(new SelctionListItem("128", arg.Dictionary.Text("3739")));
      return selList;
    }

    /// <summary>
    /// Composition of PaFb1TagDescriptor by PaFb1Tag0 and PaFb1Tag1 
    /// </summary>
    /// <param name="arg">The arg.</param>
    [DtmFunction("PaFb1TagDescriptor zusammengesetzt aus PaFb1Tag0 u. PaFb1Tag1")]
    [UsedVariables("PaFb1TagDescriptor, PaFb1Tag0, PaFb1Tag1")]
    [UsedFunctions("")]
    public void SetPaFb1Tag(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      // Reverses SplitTagDescriptor by concatenating the two stored halves. Padding spaces in the
      // halves are kept in the joined descriptor.
      arg.Variables.GetVariable("PaFb1TagDescriptor").ValueStr = arg.Variables.GetVariable("PaFb1Tag0").ValueStr + arg.Variables.GetVariable("PaFb1Tag1").ValueStr;
      // The joined descriptor gets status allDataLoaded instead of being flagged as changed
      // offline.
      arg.Variables.GetVariable("PaFb1TagDescriptor").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
    }

    /// <summary>
    /// Composition of PaFb2TagDescriptor by PaFb2Tag0 and PaFb2Tag1 
    /// </summary>
    /// <param name="arg">The arg.</param>
    [DtmFunction("PaFb2TagDescriptor zusammengesetzt aus PaFb2Tag0 u. PaFb2Tag1")]
    [UsedVariables("PaFb2TagDescriptor, PaFb2Tag0, PaFb2Tag1")]
    [UsedFunctions("")]
    public void SetPaFb2Tag(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      arg.Variables.GetVariable("PaFb2TagDescriptor").ValueStr = arg.Variables.GetVariable("PaFb2Tag0").ValueStr + arg.Variables.GetVariable("PaFb2Tag1").ValueStr;
      arg.Variables.GetVariable("PaFb2TagDescriptor").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
    }
    
    /// <summary>
    /// Composition of PaFb3TagDescriptor by PaFb3Tag0 and PaFb3Tag1 
    /// </summary>
    /// <param name="arg">The arg.</param>
    [DtmFunction("PaFb3TagDescriptor zusammengesetzt aus PaFb3Tag0 u. PaFb3Tag1")]
    [UsedVariables("PaFb3TagDescriptor, PaFb3Tag0, PaFb3Tag1")]
    [UsedFunctions("")]
    public void SetPaFb3Tag(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {
      arg.Variables.GetVariable("PaFb3TagDescriptor").ValueStr = arg.Variables.GetVariable("PaFb3Tag0").ValueStr + arg.Variables.GetVariable("PaFb3Tag1").ValueStr;
      arg.Variables.GetVariable("PaFb3TagDescriptor").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
    }


    /// <summary>
    /// Maps a channel number string "1" to "10" to its localized display text. Any other string
    /// returns an empty name.
    /// </summary>
    [DtmFunction("")]
    [UsedVariables("")]
    [UsedFunctions("")]
    public string GetChannelName(string channel, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
    {
      // Stays empty for unknown channels, so callers get "" rather than an exception.
      string channelName = "";
      switch (channel)
      {
        case "1":
          channelName = dictionary.Text("7688");
          break;
        case "2":
          channelName = dictionary.Text("editorA_sId_110921_152600");
          break;
        case "3":
          channelName = dictionary.Text("7689");
          break;
        case "4":
          channelName = dictionary.Text("2914");
          break;
        case "5":
          channelName = dictionary.Text("editorA_sId_54");
          break;
        case "6":
          channelName = dictionary.Text("editorA_sId_808");
          break;
        case "7":
          channelName = dictionary.Text("editorA_sId_732");
          break;
        case "8":
          channelName = dictionary.Text("editorB_sId_205");
          break;
        case "9":
          channelName = dictionary.Text("editorA_sId_452");
          break;
        case "10":
          channelName = dictionary.Text("editorA_sId_110927_090726");
          break;
      }

      return channelName;
    }

    /// <summary>
    /// Maps a channel number string "1" to "10" to the base name of that channel's parameter. Any
    /// other string returns "".
    /// </summary>
    [DtmFunction("")]
    [UsedVariables("")]
    [UsedFunctions("")]
    public string GetChannelParaName(string channel)
    {
      string channelParaName = "";
      switch (channel)
      {
        case "1":
          channelParaName = "Ch01ProcessValue";
          break;
        case "2":
          channelParaName = "Ch02VaporDensity";
          break;
        case "3":
          channelParaName = "Ch03ProcessTemperature";
          break;
        case "4":
          channelParaName = "Ch04Density";
          break;
        case "5":
          channelParaName = "Ch05VolumetricFlow";
          break;
        case "6":
          channelParaName = "Ch06Weight";
          break;
        case "7":
          channelParaName = "Ch07BeltSpeed";
          break;
        case "8":
          channelParaName = "Ch08GaugeTemperature";
          break;
        case "9":
          channelParaName = "Ch09CountRate";
          break;
        case "10":
          channelParaName = "Ch10Load";
          break;
      }

      return channelParaName;
    }

    /// <summary>
    /// Tests whether bit channelNo is set in the channelList mask.
    /// </summary>
    [DtmFunction("")]
    [UsedVariables("")]
    [UsedFunctions("")]
    public bool IsChannelActiv(int channelList, int channelNo)
    {
      bool isActiv = false;
      // Example: channelList 6 (binary 110) with channelNo 1 gives mask 2, so the result is true;
      // channelNo 0 gives mask 1, so the result is false. C# uses only the low 5 bits of an int
      // shift count, so channelNo 32 tests bit 0.
      int wert = 1 << channelNo;

      if ((channelList & wert) != 0)
        isActiv = true;

      return isActiv;
    }




    /// <summary>
    /// Calculates the Namur-Status via the enum value of the Namur taxonomy
    /// </summary>
    /// <param name="arg">Arguments for methods</param>
    /// <param name="statusNo">Enum-Value</param>
    /// <returns>Index of the status icon</returns>
    [DtmFunction("Namur-Icon für Statusanzeige aus P3 Namur-Status")]
    [UsedVariables("")]
    [UsedFunctions("")]
    public override DtmMethodsBase.StatusIconId GetNamurStatusIconIndex(DtmMethodArgument arg, string statusNo)
    {
      //Namur status
      if (statusNo == "")
        return DtmMethodsBase.StatusIconId.unvisible;

      // The parsed status number is compared with the NamurStatus enum values. Any number without
      // a case falls through to unvisible.
      switch (DtmMethodsBase.IntParse(statusNo))
      {
        case (int)NamurStatus.AD://Passiv
          return DtmMethodsBase.StatusIconId.ok;
        case (int)NamurStatus.Fs://temporäre Ungültigkeit
          return DtmMethodsBase.StatusIconId.temporarilyInvalid;
        case (int)NamurStatus.MS://Wartung
          return DtmMethodsBase.StatusIconId.maintenance;
        case (int)NamurStatus.QS://Warnung
          return DtmMethodsBase.StatusIconId.warning;
        case (int)NamurStatus.EG://Fehler
          return DtmMethodsBase.StatusIconId.error;
      }
      // Reached for status numbers outside the five handled NAMUR states, giving the same hidden
      // icon as an empty status.
      return StatusIconId.unvisible;
    }

    /// <summary>
    /// Gets the child for the given address.
    /// </summary>
    /// <param name="address">The address.</param>
    /// <param name="childList">The child list.</param>
    /// <returns>XmlElement</returns>
    [DtmFunction("")]
    [UsedFunctions("")]
    [UsedVariables("")]
    public static XmlElement GetChildForAddress(int address, XmlDocument childList)
    {
      // The XPath picks the first sensor under Sensors/offline whose address attribute equals the
      // decimal text of address. SelectSingleNode returns null when nothing matches.
      XmlNode childNode = childList.SelectSingleNode(string.Format("Sensors/offline/sensor[@address=\"{0}\"]", address.ToString()));

      // The "as" cast yields null for a missing node or a node that is not an element, so callers
      // only need a null check.
      XmlElement childElement = childNode as XmlElement;
      if (childElement != null)
        return childElement;
      else
        return null;

    }

    /// <summary>
    /// Only upload adjustment if ApplicationTypeSel is orrect
    /// </summary>
    /// <param name="arg">Method Argument</param>
    /// <returns>int</returns>
    [DtmFunction("Adjustment nur bei bestimmten Anwendungen laden")]
    [UsedVariables("ApplicationTypeSel")]
    [UsedFunctions("")]
    public int UploadAdjustment(DtmMethodArgument arg)
    {
      // 1 means upload the adjustment and 0 means skip it. Applications not listed, for example
      // level, weighScale and stdSlave, return 0.
      int uploadFlag = 0;
      switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
      {
        case (int)Applications.pointLevel:
        case (int)Applications.density:
        case (int)Applications.massFlow:
        case (int)Applications.summationSlave:
        case (int)Applications.xRayAlarm:
        case (int)Applications.weighScaleSumSlave:
        case (int)Applications.vaporCompensation:
          uploadFlag = 1;
          break;
      } 
      return uploadFlag;
    }

    /// <summary>
    /// Prefill MinCountRate = MaxCountRate/2 for 2 Point level adjustment
    /// </summary>
    /// <param name="arg">Method Argument</param>
    /// <returns>int</returns>
    [DtmFunction("Vorbelegung bei Umschaltung auf 2 Punkt-Abgleich")]
    [UsedVariables("PointLevelAdjustMode,PointLevelCountRateMin,PointLevelPercentDeltai,PointLevelCountRateMax")]
    [UsedFunctions("")]
    public bool PostEditPointLevelAdjustMode(DtmMethodArgument arg)
    {
      // Only mode 1 changes anything. In other modes PointLevelCountRateMax is left as is, and the
      // method returns true in every case.
      if (arg.Variables.GetVariable("PointLevelAdjustMode").ValueInt == 1)//2point
      {
        //Max =Min*(1-(Deltaimpuls/100)) see F0033
        double maxCountRate = arg.Variables.GetVariable("PointLevelCountRateMin").ValueInt * (1f - arg.Variables.GetVariable("PointLevelPercentDeltai").ValueInt/100f);
        // Computed in float, then widened to double. Example: CountRateMin 1000 with PercentDeltai
        // 20 gives 1000 * (1 - 0.2) = 800. The integer percentage is divided by 100f, so it is not
        // truncated to zero.
        arg.Variables.GetVariable("PointLevelCountRateMax").ValueDbl = maxCountRate;
        arg.Variables.GetVariable("PointLevelCountRateMax").SetOfflineChanged();
      }

      return true;
    }

    /// <summary>
    /// P2_PD-Protrack (330A)
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>PD 330A Current behaviour</returns>
    [DDExportableList()]
    [DtmFunction("")] 
    [UsedFunctions("")]
    [UsedVariables("")]
    public override SelectionList StromausgangStoerverhalten(DtmMethodArgument arg)
    {
      // Offers two fixed choices whose values "1" and "6" are stored and whose labels are literal
      // current texts rather than dictionary lookups.
      SelectionList selList = new SelectionList();
      selList.Items.Add(new SelctionListItem("1", "22 mA"));
      selList.Items.Add(new SelctionListItem("6", "< 3.6 mA"));

      return selList;
    }

    /// <summary>
    /// CalibrationPointsActivIdx = Used Table Points
    /// </summary>
    /// <param name="application">application</param>
    /// <returns>index</returns>
    [DtmFunction("Mode (activ/not acktiv) for the used table points")]
    [UsedFunctions("")]
    [UsedVariables("")]
    public int GetLinActivIdx(Applications application)
    {
      //Calibration points (see ProTrac Manual BA 2660.doc (chapter 6.6)
      int index = 0;
      // The result is one of three constants: 109 for level-type applications, 173 for weigh scale
      // types and 141 for every other application.
      switch (application)
      {
        case Applications.level:
        case Applications.summationSlave:
          index += 109;//1.112_011.zip -> 108;1.112_013.zip ->109
          break;
        case Applications.weighScale:
        case Applications.weighScaleSumSlave:
            index += 173;//1.112_011.zip -> 165;1.112_013.zip ->173
            break;
        default:
          index += 141;//1.112_011.zip -> 133;1.112_013.zip ->141
          break;
      }

      return index;
    }

    /// <summary>
    /// Liste der auswählbaren Messwerte
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>item</returns>
    /// 
    [DDExportableList()]
    [DtmFunction("")]
    [UsedVariables("ApplicationTypeSel,SsSlaveOutput,VaporSlaveOutput,WeighScaleSumSlaveOutput")]
    [UsedFunctions("IsHart,IsPa")]
    public SelectionList TrendRecordedValuesList(DtmMethodArgument arg)
    {
      // The sub-device id is derived from the context's device type id.
      ZalvarenSubDeviceId subDevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
      ZalvarenSubDeviceId.BusTypes busType = subDevice.BusType;
      ZalvarenSubDeviceId.MeasuringTypes measuringType = subDevice.MeasType;

      SelectionList itemsList = new SelectionList();
      // The maximal list lists all eight values regardless of application or bus type. The normal
      // branch offers a subset. Values are single bits: 1, 2, 32, 64, 128, 256, 512 and 1024 are
      // bits 0, 1, 5, 6, 7, 8, 9 and 10.
      if (arg.GenerateMaxEnumList)
      {
        itemsList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("editorA_sId_452")));
        itemsList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("7688")));
        itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
        itemsList.Items.Add(new SelctionListItem(512, arg.Dictionary.Text("editorA_sId_140130_100901"))); //PMT HV
        itemsList.Items.Add(new SelctionListItem(1024, arg.Dictionary.Text("editorB_sId_205")));
        itemsList.Items.Add(new SelctionListItem(64, arg.Dictionary.Text("editorA_sId_429"))); //BulkElectronics
        itemsList.Items.Add(new SelctionListItem(128, arg.Dictionary.Text("editorA_sId_430"))); //CPU2 Temperature
        itemsList.Items.Add(new SelctionListItem(256, arg.Dictionary.Text("editorA_sId_431"))); //Pulse count
      }
      else
      {
        // Value 1 is always offered. Values 2 and 32 depend on the application, slave-output
        // settings and IsHart.
        itemsList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("editorA_sId_452")));
        switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
        {
          case (int)Applications.pointLevel:
          case (int)Applications.density:
          case (int)Applications.xRayAlarm:
          case (int)Applications.massFlow:
          // default(Applications) is the enum's zero value, so a stored ApplicationTypeSel of 0
          // gets the same items as pointLevel. None of the other labels in this switch can equal
          // 0, because C# rejects duplicate case labels.
          case (int)default(Applications):
            itemsList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("7688")));
            if (IsHart(arg))
              itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
            break;
          case (int)Applications.stdSlave:
            if ((IsHart(arg)))
            {
              itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
            }
            break;
          // For summation slaves, value 32 needs both SsSlaveOutput == 1 and HART. Value 2 is
          // never offered here.
          case (int)Applications.summationSlave:
            if ((arg.Variables.GetVariable("SsSlaveOutput").ValueInt == 1) && (IsHart(arg)))
            {
              itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
            }
            break;
          case (int)Applications.level:
            if (IsHart(arg))
            {
              itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
            }
            break;
          // Vapor compensation and weigh-scale sum slaves offer values 2 and 32 only when their
          // slave output variable is 1.
          case (int)Applications.vaporCompensation:
            if (arg.Variables.GetVariable("VaporSlaveOutput").ValueInt == 1)
            {
              itemsList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("7688")));
              if (IsHart(arg))
                itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
            }
            break;
          case (int)Applications.weighScale:
            if (IsHart(arg))
            {
              itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
            }
            break;
          case (int)Applications.weighScaleSumSlave:
            if (arg.Variables.GetVariable("WeighScaleSumSlaveOutput").ValueInt == 1)
            {
              itemsList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("7688")));
              if (IsHart(arg))
                itemsList.Items.Add(new SelctionListItem(32, arg.Dictionary.Text("3502")));
            }
            break;
        }
        // Values 1024 and 512 are added for every application, after the application-specific
        // items.
        itemsList.Items.Add(new SelctionListItem(1024, arg.Dictionary.Text("editorB_sId_205")));
        itemsList.Items.Add(new SelctionListItem(512, arg.Dictionary.Text("editorA_sId_140130_100901"))); //PMT HV
        // Bits 6, 7 and 8 are offered only when IsPa is true.
        if (IsPa(arg))
        {
          itemsList.Items.Add(new SelctionListItem(64, arg.Dictionary.Text("editorA_sId_429"))); //BulkElectronics
          itemsList.Items.Add(new SelctionListItem(128, arg.Dictionary.Text("editorA_sId_430"))); //CPU2 Temperature
          itemsList.Items.Add(new SelctionListItem(256, arg.Dictionary.Text("editorA_sId_431"))); //Pulse count
        }
      }
      return itemsList;
    }

    /// <summary>
    /// Liste der auswählbaren Trigger Werte
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>item</returns>
    /// 
    [DDExportableList()]
    [DtmFunction("Messwerte die im Gerätetrend aufgezeichnet werden können")]
    [UsedVariables("TrendBaseRecordSettings_RecordedValues")]
    [UsedFunctions("checkIfTriggerValueInRecordedValues")]
    public SelectionList TrendTriggeredValueList(DtmMethodArgument arg)
    {

      // This constant has bits 0 to 27 set, so in maximal-list mode every trigger value checked
      // below passes.
      int recordedValues = 268435455;

      // Otherwise only values whose bit is set in the recorded-values mask can be triggers.
      if (!arg.GenerateMaxEnumList)
        recordedValues = arg.Variables.GetVariable("TrendBaseRecordSettings_RecordedValues").ValueInt;


      SelectionList itemsList = new SelectionList();

      // Each trigger value n is the bit position of a recorded value: 0, 1, 5, 9 and 10 match the
      // masks 1, 2, 32, 512 and 1024 from TrendRecordedValuesList. Bits 6, 7 and 8 are never
      // offered as triggers.
      if (checkIfTriggerValueInRecordedValues(0, recordedValues))
        itemsList.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("editorA_sId_452")));
      if (checkIfTriggerValueInRecordedValues(1, recordedValues))
        itemsList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("7688")));
      if (checkIfTriggerValueInRecordedValues(5, recordedValues))
        itemsList.Items.Add(new SelctionListItem(5, arg.Dictionary.Text("3502")));
      if (checkIfTriggerValueInRecordedValues(9, recordedValues))
        itemsList.Items.Add(new SelctionListItem(9, arg.Dictionary.Text("editorA_sId_140130_100901")));
      if (checkIfTriggerValueInRecordedValues(10, recordedValues))
        itemsList.Items.Add(new SelctionListItem(10, arg.Dictionary.Text("editorB_sId_205")));

      return itemsList;
    }

    /// <summary>Sample times of the device trend in milliseconds (TrendBaseRecordSettings_SampleTime_ms).</summary>
    public SelectionList TrendSampleTimeList(DtmMethodArgument arg)
    {
      // Stored values are milliseconds and labels come from seconds. For example 600 is stored as
      // 600000, labelled by TrendRasterText(600).
      SelectionList list = new SelectionList();
      foreach (int s in new int[] { 1, 2, 10, 30, 60, 180, 600, 900, 3600 })
        list.Items.Add(new SelctionListItem(s * 1000, TrendRasterText(s)));
      return list;
    }

    /// <summary>
    /// Prüft ob ein Wert in einer Bitmaske enthalten ist
    /// </summary>
    /// <param name="triggerValue">Wertigkeit des zu suchenden Bits (0-31)</param>
    /// <param name="recordedValues">Bitmaske</param>
    /// <returns>ist das Bit enthalten bool</returns>
    /// 
    [DtmFunction("")]
    [UsedVariables("")]
    [UsedFunctions("")]
    public bool checkIfTriggerValueInRecordedValues(int triggerValue, int recordedValues)
    {
      bool foundValue = false;
      // Same bit test as IsChannelActiv. Example: triggerValue 5 gives mask 32, so recordedValues
      // 35 (32 + 2 + 1) returns true.
      int wert = 1 << triggerValue;

      if ((recordedValues & wert) != 0)
        foundValue = true;

      return foundValue;
    }

    /// <summary>
    /// Ausgewählte Werte
    /// </summary>
    /// <param name="selection">Auswahl</param>
     /// <param name="arg">arg</param>
    /// <returns>Namen der ausgewählten Messwerte mit Trennzeichen</returns>
    /// 

    [DtmFunction("Liste der Namen der ausgewählten Messwerte")]
    [UsedVariables("")]
    [UsedFunctions("TrendRecordedValuesList")]
    public string GetTrendRecordedValuesNames(int selection, bool linebreaks, DtmMethodArgument arg)
    {
      
      // The list is rebuilt from the current arg, so only values offered for the current
      // application and bus state can be named.
      SelectionList selList = TrendRecordedValuesList(arg);
      string names = "";
      // An item is named when any bit of its value overlaps selection. Names follow the list's
      // order, not bit order.
      for (int i = 0; i < selList.Items.Count; i++)
        if ((selList.Items[i].NumValue & selection) != 0)
        {
          // The separator goes only between names. With linebreaks true a newline follows each
          // comma, so selection 33 gives the labels of values 1 and 32 joined by ", " and then
          // "\n".
          if (names != "")
          {
            names += ", ";
            if (linebreaks) names += "\n";
          }
          names += selList.Items[i].Label;
        }

      return names;
    
    }

    /// <summary>
    /// Liste der auswählbaren Messwerte
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>item</returns>
    /// 
    [DtmFunction("Liste der Messwerte die auf der Trend-Page angezeigt werden")]
    [UsedVariables("")]
    [UsedFunctions("MeasValueList")]
    public override MvItemInfoList MeasValueTrendList(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
    {

      // The base measured-value list is extended, so trend entries keep its order and the extra
      // items come last.
      var itemList = MeasValueList(arg);

      // Two measured values are appended by variable name with localized labels.
      itemList.Items.Add(new MvItemInfo("PmtVoltageActual", arg.Dictionary.Text("editorA_sId_140130_100901"))); //1322:PMT HV in event->PMT counts but afer CU is changed to 1.112.013.zip all CU-Files are unused
      itemList.Items.Add(new MvItemInfo("CountRateUnfiltered", arg.Dictionary.Text("editorA_sId_110824_143349")));

      // Both state entries have ContentType "Status", which marks them apart from the plain
      // measured values added above.
      MvItemInfo statusMv = new MvItemInfo("DeviceState", arg.Dictionary.Text("3606"));
      statusMv.ContentType = "Status";
      itemList.Items.Add(statusMv);

      // The NAMUR state uses the literal label "NAMUR" instead of a dictionary text.
      MvItemInfo namurStatusMv = new MvItemInfo("NamurState", "NAMUR");
      namurStatusMv.ContentType = "Status";
      itemList.Items.Add(namurStatusMv);

      return itemList;

    }

    /// <summary>
    /// "passende" PV_Unit zur App
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>UnitIdx</returns>
    [DtmFunction("")]
    [UsedVariables("ApplicationTypeSel,DensityAdjustUnit,LevelAdjustUnit")]
    [UsedFunctions("CheckForDensityApp")] 
    public int GetAdjustmentUnit(DtmMethodArgument arg)
    {
      int retVal = 251;//n.a.
      // The initial value is always replaced. Applications for which CheckForDensityApp is true
      // use DensityAdjustUnit, and every other application uses LevelAdjustUnit.
      if (CheckForDensityApp((Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt))
        retVal = arg.Variables.GetVariable("DensityAdjustUnit").ValueInt;
      else
        retVal = arg.Variables.GetVariable("LevelAdjustUnit").ValueInt;

      return retVal;
    }


  } //end class
} //end namespace
