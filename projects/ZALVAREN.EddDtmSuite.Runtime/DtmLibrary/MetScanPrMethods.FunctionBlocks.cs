/*
 * Checks the WHG-relevant settings of an FB block and of the EB and AB blocks tied to it. When
 * asked, it rewrites each setting that breaks a rule and marks that variable with
 * SetOfflineChanged. checkWhgMst drives the check: it calls checkWhgEb for the EB with the same
 * number, applies its own FB rules, then points AB number fbNo + 7 at the FB and hands it to
 * checkWhgAb; resetWhgMst clears the approval flags again. The remaining public methods carry
 * DtmFunction and UsedVariables attributes and decide whether FB options are visible or enabled,
 * or adjust dependent variables after an edit. All of them work on the shared variable store
 * arg.Variables, addressed by variable name, group and block number, with the current block taken
 * from arg.BlockNo.
 */
using System;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
  public partial class MetScanPrMethods : DtmMethodsBase
  {
    #region FB Blocks

    /// <summary>
    /// pruefung WHG-pflichtige Parameter einer PFB
    /// </summary>
    /// <param name="setWhg">wenn true, dann wird der Wert im Falle von WHG gesetzt</param>
    /// <returns>true wenn fehlerfrei</returns>
    private bool checkWhgMst(int fbNo, bool setWhg, DtmMethodArgument arg)
    {
      // Starts true and is only ever cleared, so the result tells whether the block was compliant
      // before any repair, even when setWhg has just fixed every value.
      bool ret = true;

      // The EB with the same number as the FB is checked first; combining with &= means a failure
      // there cannot be undone by later checks.
      ret &= checkWhgEb(fbNo, setWhg, arg);
      // Each sensor type group requires a particular FbType; on repair a wrong FbType is replaced
      // and FbUnitSel is set to a fixed code for that group in the same step.
      switch (arg.Variables.GetVariable("FbSensorType", "FB", fbNo).ValueInt)
      {
        // Sensor types 3, 4 and 5 require FbType 2; a repair also writes unit code 45.
        case 3:
        case 4:
        case 5:
          if (arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt != 2)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt = 2;
              arg.Variables.GetVariable("FbType", "FB", fbNo).SetOfflineChanged();

              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).ValueInt = 45;
              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).SetOfflineChanged();
            }
          }
          break;
        // Type 14 is also rewritten to sensor type 5 on repair; the physical-range switch below
        // treats 14 and 5 alike, so re-reading the sensor type there takes the same branch.
        case 14:
          if (arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt != 2)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt = 2;
              arg.Variables.GetVariable("FbType", "FB", fbNo).SetOfflineChanged();

              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).ValueInt = 45;
              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).SetOfflineChanged();

              arg.Variables.GetVariable("FbSensorType", "FB", fbNo).ValueInt = 5;
              arg.Variables.GetVariable("FbSensorType", "FB", fbNo).SetOfflineChanged();
            }
          }
          break;
        // Sensor type 1 accepts FbType 2 or 3, but a repair always writes 3 with unit code 7.
        case 1:
          if ((arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt != 2) && (arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt != 3))
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt = 3;
              arg.Variables.GetVariable("FbType", "FB", fbNo).SetOfflineChanged();

              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).ValueInt = 7;
              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).SetOfflineChanged();
            }
          }
          break;
        // Sensor type 6 requires FbType 2 and is repaired with unit code 153.
        case 6:
          if (arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt != 2)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt = 2;
              arg.Variables.GetVariable("FbType", "FB", fbNo).SetOfflineChanged();

              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).ValueInt = 153;
              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).SetOfflineChanged();
            }
          }
          break;
        // Sensor type 10 also accepts FbType 2 or 3, yet a repair writes 2 with unit code 39.
        case 10:
          if ((arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt != 2) && (arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt != 3))
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("FbType", "FB", fbNo).ValueInt = 2;
              arg.Variables.GetVariable("FbType", "FB", fbNo).SetOfflineChanged();

              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).ValueInt = 39;
              arg.Variables.GetVariable("FbUnitSel", "FB", fbNo).SetOfflineChanged();
            }
          }
          break;
        // Types 2, 7, 8, 9 and any unlisted value have no FbType rule.
        case 2:
          break;
        case 7:
          break;
        case 8:
          break;
        case 9:
          break;

        default:
          break;
      }

      // The percent range must rise strictly. For example, max 0 with min 0 fails, and a repair
      // resets the range to 0 to 100 instead of swapping.
      if (arg.Variables.GetVariable("FbAdjustMaxPercent", "FB", fbNo).ValueDbl <= arg.Variables.GetVariable("FbAdjustMinPercent", "FB", fbNo).ValueDbl)
      {
        ret = false;
        if (setWhg)
        {
          arg.Variables.GetVariable("FbAdjustMaxPercent", "FB", fbNo).ValueDbl = 100.0;
          arg.Variables.GetVariable("FbAdjustMaxPercent", "FB", fbNo).SetOfflineChanged();
          arg.Variables.GetVariable("FbAdjustMinPercent", "FB", fbNo).ValueDbl = 0.0;
          arg.Variables.GetVariable("FbAdjustMinPercent", "FB", fbNo).SetOfflineChanged();
        }
      }

      // The required direction of the physical range depends on the sensor type: the first group
      // needs max below min, the second needs max above min. A violation is repaired by swapping
      // the two values, so equal values stay unchanged.
      switch (arg.Variables.GetVariable("FbSensorType", "FB", fbNo).ValueInt)
      {
        case 3:
        case 4:
        case 5:
        case 14:
          // Example: min 0.0 and max 10.0 fail because 10.0 >= 0.0; with setWhg they become min
          // 10.0 and max 0.0. Both values are read into locals before either is written.
          if (arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).ValueDbl >= arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).ValueDbl)
          {
            ret = false;
            if (setWhg)
            {
              double oldMin = arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).ValueDbl;
              double oldMax = arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).ValueDbl;

              arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).ValueDbl = oldMax;
              arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).ValueDbl = oldMin;
              arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).SetOfflineChanged();
              arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).SetOfflineChanged();
            }
          }
          break;
        case 1:
        case 6:
        case 10:
          // Example: min 5.0 and max 2.0 fail because 2.0 <= 5.0, and the swap makes them min 2.0
          // and max 5.0.
          if (arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).ValueDbl <= arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).ValueDbl)
          {
            ret = false;
            if (setWhg)
            {
              double helpMin = arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).ValueDbl;
              double helpMax = arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).ValueDbl;
              arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).ValueDbl = helpMax;
              arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).ValueDbl = helpMin;
              arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", fbNo).SetOfflineChanged();
              arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", fbNo).SetOfflineChanged();
            }
          }
          break;
        case 2:
          break;
        case 7:
          break;
        case 8:
          break;
        case 9:
          break;

        default:
          break;
      }

      // The AB paired with the FB is found by a fixed offset, e.g. FB 1 uses AB 8 and FB 2 uses AB
      // 9.
      int abNo = fbNo + 7;
      // On repair the AB is linked to the FB and flagged as approved before checkWhgAb runs, so
      // the source-block test inside it then finds the expected FB.
      if (setWhg)
      {
        arg.Variables.GetVariable("AbSourceBlock", "AB", abNo).ValueInt = fbNo;
        arg.Variables.GetVariable("AbSourceBlock", "AB", abNo).SetOfflineChanged();

        arg.Variables.GetVariable("AbApprovalWhg", "AB", abNo).ValueInt = 1;
        arg.Variables.GetVariable("AbApprovalWhg", "AB", abNo).SetOfflineChanged();
      }
      // The AB result is combined with &=, so an AB failure makes the whole FB check fail.
      ret &= checkWhgAb(abNo, fbNo, setWhg, arg);

      // FbApprovalWhg is set to 1 whenever setWhg is true, whatever ret holds, so a repairing call
      // leaves an approved FB even though it returns false for the values it had to change.
      if (setWhg)
      {
        arg.Variables.GetVariable("FbApprovalWhg", "FB", fbNo).ValueInt = 1;
        arg.Variables.GetVariable("FbApprovalWhg", "FB", fbNo).SetOfflineChanged();
      }
      return ret;
    }

    /// <summary>
    /// pruefung WHG-pflichtige Parameter einer EB
    /// </summary>
    /// <param name="setWhg">wenn true, dann wird der Wert im Falle von WHG gesetzt</param>
    /// <returns>true wenn fehlerfrei</returns>
    private bool checkWhgEb(int ebNo, bool setWhg, DtmMethodArgument arg)
    {
      // Returns true without changing anything when the EB has no EbValueSel variable.
      bool ret = true;

      InstanceVariable var = arg.Variables.GetVariable("EbValueSel", "EB", ebNo);
      // Only the value selection is checked: sensor type 14 requires rawDCCounter and every other
      // sensor type requires level. A wrong value is overwritten only when setWhg is true.
      if (var != null)
        if (arg.Variables.GetVariable("EbSensorTypeSel", "EB", ebNo).ValueInt == 14)
        {
          if (var.ValueInt != (int)fbValueSel.rawDCCounter)
          {
            ret = false;
            if (setWhg)
            {
              var.ValueInt = (int)fbValueSel.rawDCCounter;
              var.SetOfflineChanged();
            }
          }
        }
        else
        {
          if (var.ValueInt != (int)fbValueSel.level)
          {
            ret = false;
            if (setWhg)
            {
              var.ValueInt = (int)fbValueSel.level;
              var.SetOfflineChanged();
            }
          }
        }

      return ret;
    }

    /// <summary>
    /// pruefung WHG-pflichtige Parameter einer AB
    /// </summary>
    /// <param name="setWhg">wenn true, dann wird der Wert im Falle von WHG gesetzt</param>
    /// <returns>true wenn fehlerfrei</returns>
    private bool checkWhgAb(int abNo, int sourceFb, bool setWhg, DtmMethodArgument arg)
    {
      // ABs that IsWhgAB does not accept count as compliant without any check or change.
      if (!IsWhgAB(abNo, arg.Variables))
        return true;

      bool ret = true;

      // The AB must take its input from sourceFb. When called from checkWhgMst with setWhg true,
      // the link has already been written, so this test passes there.
      if (arg.Variables.GetVariable("AbSourceBlock", "AB", abNo).ValueInt != sourceFb)
      {
        ret = false;
        if (setWhg)
        {
          arg.Variables.GetVariable("AbSourceBlock", "AB", abNo).ValueInt = sourceFb;
          arg.Variables.GetVariable("AbSourceBlock", "AB", abNo).SetOfflineChanged();
        }
      }

      // AB types 1 and 3 are kept as they are. Types 10, 8 and 13 count as failures and, on
      // repair, the whole AB is rebuilt from a default block definition fed by sourceFb. Any other
      // type returns false at once, skipping the approval flag.
      switch (arg.Variables.GetVariable("AbType", "AB", abNo).ValueInt)
      {
        case 1:
        case 3:
          break;
        case 10:
          ret = false;
          if (setWhg)
          {
            BlockBuilder bb = new BlockBuilder(arg.Variables, arg.ParameterList);
            //nicht rückgängig zu machen
            bb.CreateBlock(abNo, new BlockDefAbStromStd(sourceFb.ToString()), InstanceVariables.InstanceDataStatusTypes.defaultData);
          }
          break;
        case 8:
        case 13:
          ret = false;
          if (setWhg)
          {
            BlockBuilder bb = new BlockBuilder(arg.Variables, arg.ParameterList);
            //nicht rückgängig zu machen
            bb.CreateBlock(abNo, new BlockDefAbStandardRelais(sourceFb.ToString()), InstanceVariables.InstanceDataStatusTypes.defaultData);
          }
          break;
        default:
          return false;
      }
      // AbType is read again so that a block rebuilt above is judged by the type it has after
      // CreateBlock. In check-only mode a type 10, 8 or 13 block lands in the default branch here
      // and returns false.
      switch (arg.Variables.GetVariable("AbType", "AB", abNo).ValueInt)
      {
        case 3:
          if (arg.Variables.GetVariable("AbValueSel", "AB", abNo).ValueInt != (int)abValueSel.level)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("AbValueSel", "AB", abNo).ValueInt = (int)abValueSel.level;
              arg.Variables.GetVariable("AbValueSel", "AB", abNo).SetOfflineChanged();
            }
          }
          // Two current modes pass, i3_8 and i3_8_HartHf, but a repair always chooses i3_8.
          if (arg.Variables.GetVariable("AbCurrentModeSel", "AB", abNo).ValueInt != (int)mode.i3_8 && arg.Variables.GetVariable("AbCurrentModeSel", "AB", abNo).ValueInt != (int)mode.i3_8_HartHf)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("AbCurrentModeSel", "AB", abNo).ValueInt = (int)mode.i3_8;
              arg.Variables.GetVariable("AbCurrentModeSel", "AB", abNo).SetOfflineChanged();
            }
          }
          // Type 3 requires the false-signal function to be on, whereas type 1 below requires it
          // off.
          if (arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", abNo).ValueInt != (int)abFalseSignalEnable.yes)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", abNo).ValueInt = (int)abFalseSignalEnable.yes;
              arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", abNo).SetOfflineChanged();
            }
          }
          break;
        case 1:
          if (arg.Variables.GetVariable("AbValueSel", "AB", abNo).ValueInt != (int)abValueSel.level)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("AbValueSel", "AB", abNo).ValueInt = (int)abValueSel.level;
              arg.Variables.GetVariable("AbValueSel", "AB", abNo).SetOfflineChanged();
            }
          }
          // A type 1 AB must use the min_max relay mode.
          if (arg.Variables.GetVariable("AbRelaisModeSel", "AB", abNo).ValueInt != (int)abRelais.min_max)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("AbRelaisModeSel", "AB", abNo).ValueInt = (int)abRelais.min_max;
              arg.Variables.GetVariable("AbRelaisModeSel", "AB", abNo).SetOfflineChanged();
            }
          }
          if (arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", abNo).ValueInt != (int)abFalseSignalEnable.no)
          {
            ret = false;
            if (setWhg)
            {
              arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", abNo).ValueInt = (int)abFalseSignalEnable.no;
              arg.Variables.GetVariable("AbFalseSignalFunctionSel", "AB", abNo).SetOfflineChanged();
            }
          }
          break;
        // Reaching this branch returns false without setting AbApprovalWhg.
        case 2:
        default:
          return false;
      }

      // The approval flag is set only after one of the two type rule sets ran; ret may still be
      // false because of values repaired above.
      if (setWhg)
      {
        arg.Variables.GetVariable("AbApprovalWhg", "AB", abNo).ValueInt = 1;
        arg.Variables.GetVariable("AbApprovalWhg", "AB", abNo).SetOfflineChanged();
      }
      return ret;
    }

    /// <param name="resetWhg">wenn true, dann wird der Wert im Falle von WHG gereseted</param>
    /// <returns>true wenn fehlerfrei</returns>
    private bool resetWhgMst(int fbNo, bool resetWhg, DtmMethodArgument arg)
    {
      // Here ret means the reset is allowed. It turns false only when exactly one FB carries the
      // approval, so the last approved FB is cleared only when resetWhg forces it.
      bool ret = true;

      int anzWhgFB = 0;
      int maxMstCount = arg.Variables.GetVariable("MaxMstCount").ValueInt;

      // Counts approved FBs over blocks 1 to MaxMstCount, skipping missing variables. Example: FB
      // 1 and FB 3 approved gives 2 and ret stays true; only FB 1 approved gives 1 and ret becomes
      // false; none approved gives 0 and ret stays true.
      for (int i = 1; i <= maxMstCount; i++)
      {
        InstanceVariable var = arg.Variables.GetVariable("FbApprovalWhg", "FB", i);
        if (var != null)
          if (var.ValueInt == 1)
            anzWhgFB++;
      }
      if (anzWhgFB == 1)
        ret = false;

      // The reset runs when forced or when allowed, so with two approved FBs it runs even if
      // resetWhg is false.
      if (resetWhg || ret)
      {
        // Writes only when the flag is not already 0, so an unchanged variable is not marked
        // offline-changed.
        if (arg.Variables.GetVariable("FbApprovalWhg", "FB", fbNo).ValueInt != 0)
        {
          arg.Variables.GetVariable("FbApprovalWhg", "FB", fbNo).ValueInt = 0;
          arg.Variables.GetVariable("FbApprovalWhg", "FB", fbNo).SetOfflineChanged();
        }

        // Every AB from 1 to MaxAbCount with approval 1 is cleared, not only the AB paired with
        // fbNo.
        int maxAbCount = arg.Variables.GetVariable("MaxAbCount").ValueInt;

        for (int abNo = 1; abNo <= maxAbCount; abNo++)
        {
          InstanceVariable var = arg.Variables.GetVariable("AbApprovalWhg", "AB", abNo);
          if (var != null)
            if (var.ValueInt == 1)
            {
              var.ValueInt = 0;
              var.SetOfflineChanged();
            }
        }
      }
      return ret;
    }

    /// <summary>
    /// IsNotFbDifference looks at the FbType of arg.BlockNo, so the answer can differ between FBs
    /// of the same device.
    /// </summary>
    [UsedVariables("ApprovalWhg")]
    [DtmFunction("WHG Option der Messstelle anzeigen")]
    public bool FbWhgVisible(DtmMethodArgument arg)
    {
      //Anzeige bei WHG-Gerät, außer bei Differenzmessung
      if ((arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1) && IsNotFbDifference(arg))
        return true;
      else
        return false;
    }

    [DtmFunction("")]
    [UsedVariables("ApprovalWhg")]
    public bool FlowMeasurementAllowed(DtmMethodArgument arg)
    {
      // Compares the string form with "0", so only an ApprovalWhg of exactly 0 allows flow
      // measurement; 1 or any other text forbids it.
      if (arg.Variables.GetVariable("ApprovalWhg").ValueStr == "0")
        return true;
      else
        return false;
    }

    [DtmFunction("")]
    [UsedVariables("ApprovalWhg,FirmwareVersion")]
    public bool InterfaceMeasurementAllowed(DtmMethodArgument arg)
    {
      // Both conditions must hold: approval 0 and a true result from IsCompatibleVersion for "C".
      if (arg.Variables.GetVariable("ApprovalWhg").ValueStr == "0" &&
        IsCompatibleVersion("C", arg.Variables))
        return true;
      else
        return false;
    }

    [UsedVariables("FbSensorType,FbType")]
    [DtmFunction("")]
    public bool FbDensityVisible(DtmMethodArgument arg)
    {
      // For a difference FB, density shows only when ApplicationSel is not 3, FB 1 (not the
      // current block) has sensor type 1, and the current block measures level. Any other FB needs
      // sensor type 1 with FbType 2 or 8.
      if (IsFbDifference(arg))
      {
        if (arg.Variables.GetVariable("ApplicationSel").ValueInt != 3 &&
            arg.Variables.GetVariable("FbSensorType", "FB", 1).ValueInt == 1 &&
            arg.Variables.GetVariable("FbValueSel", "FB", arg.BlockNo).ValueInt == (int)fbValueSel.level)
          return true;
      }
      else
        if (arg.Variables.GetVariable("FbSensorType", "FB", arg.BlockNo).ValueInt == 1 &&
        (arg.Variables.GetVariable("FbType", "FB", arg.BlockNo).ValueInt == 2 || arg.Variables.GetVariable("FbType", "FB", arg.BlockNo).ValueInt == 8))
        return true;

      return false;
    }

    [DtmFunction("")]
    [UsedVariables("FbSensorType,FbType,FbUnitSel")]
    public bool FbDensityEnabled(DtmMethodArgument arg)
    {
      // Density is editable only when it is visible and the FB unit is kgm3_44, kgm3_45, kgm3_48
      // or kgm3_49; any other unit returns false.
      if (FbDensityVisible(arg))
        switch (arg.Variables.GetVariable("FbUnitSel", "FB", arg.BlockNo).ValueInt)
        {
          case (int)fbUnitSel.kgm3_44:
          case (int)fbUnitSel.kgm3_45:
          case (int)fbUnitSel.kgm3_48:
          case (int)fbUnitSel.kgm3_49:
            return true;
        }

      return false;
    }

    [UsedVariables("FbType")]
    [DtmFunction("")]
    public bool FbDkVisible(DtmMethodArgument arg)
    {
      // Only FbType 5 shows this option.
      if (arg.Variables.GetVariable("FbType", "FB", arg.BlockNo).ValueInt == 5)
        return true;
      else
        return false;
    }

    [UsedVariables("FbSensorType")]
    [DtmFunction("")]
    public bool FbUnitSelectionVisible(DtmMethodArgument arg)
    {
      // For the three listed device type IDs the unit selection is hidden when the sensor type is
      // 10. Every other device, and a missing sensor type variable, shows it.
      if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391" || arg.Context.DeviceTypeId == "160624")
      {
        InstanceVariable var = arg.Variables.GetVariable("FbSensorType", "FB", arg.BlockNo);
        if (var != null)
          if (var.ValueInt == 10)
            return false;
      }

      return true;
    }

    [UsedVariables("FbScalingUnitSel,FbValueSel,FbUnitSel,FbTotalizerUnitSel,FbTotalizerPulseFactor")]
    [DtmFunction("nach Umschalten der Skalierungseinheit müssen div. Werte neu gesetzt werden")]
    public bool ChangeSkalUnit(DtmMethodArgument arg)
    {
      // The scaling unit is read before ChangeAbUnitValue runs and is used later to pick the
      // totalizer unit.
      int fbScaling = arg.Variables.GetVariable("FbScalingUnitSel", "FB", arg.BlockNo).ValueInt;

      ChangeAbUnitValue(arg, arg.BlockNo);

      // Only on device type 160625: when FB 1 and FB 2 use different scaling units, FB 3 may not
      // stay on diffFillMassRemain and is switched to massfluss_uncomp with unit kgh_57.
      if (arg.Context.DeviceTypeId == "160625" &&
           arg.Variables.GetVariable("FbScalingUnitSel", "FB", 1).ValueInt !=
            arg.Variables.GetVariable("FbScalingUnitSel", "FB", 2).ValueInt &&
           arg.Variables.GetVariable("FbValueSel", "FB", 3).ValueInt == (int)fbValueSel.diffFillMassRemain)
      {
        arg.Variables.GetVariable("FbValueSel", "FB", 3).ValueInt = (int)fbValueSel.massfluss_uncomp;
        arg.Variables.GetVariable("FbValueSel", "FB", 3).SetOfflineChanged();
        arg.Variables.GetVariable("FbUnitSel", "FB", 3).ValueInt = (int)fbUnitSel.kgh_57;
        arg.Variables.GetVariable("FbUnitSel", "FB", 3).SetOfflineChanged();
      }

      //einheit und faktor umstellen
      if (FbTotalizerVisible(arg) && IsCompatibleVersion("O", arg.Variables))
      {
        InstanceVariable var = arg.Variables.GetVariable("FbTotalizerUnitSel", "FB", arg.BlockNo);
        int val = ChangeTotalizerUnit(fbScaling);
        // A result of 0 leaves the totalizer unit and pulse factor untouched. Any other value
        // becomes the new unit, and the pulse factor is reset to "1".
        if (val != 0)
        {
          var.ValueInt = val;
          var.SetOfflineChanged();
          arg.Variables.GetVariable("FbTotalizerPulseFactor", "FB", arg.BlockNo).ValueStr = "1";
          arg.Variables.GetVariable("FbTotalizerPulseFactor", "FB", arg.BlockNo).SetOfflineChanged();
        }
      }

      // The result is true whatever was changed.
      return true;
    }

    [UsedVariables("FbScalingFormat,PbValueSel,PbDecimalPointWord")]
    [DtmFunction("Falls PLS-Ausgänge auf skaliert eingestellt sind müssen dort die Einstellungen entsprechend geändert werden")]
    public bool ChangeSkalFormat(DtmMethodArgument arg)
    {
      int fbScalingFormat = arg.Variables.GetVariable("FbScalingFormat", "FB", arg.BlockNo).ValueInt;
      InstanceVariable varTemp;

      // Walks every PB block and keeps those that BlockArrayNodeFilter admits for the current FB.
      // Each kept block whose value selection is relaisVolume gets the FB scaling format as its
      // PbDecimalPointWord. Int32.Parse throws if a block number is not numeric.
      foreach (Block pbBlock in arg.Variables.Groups["PB"].Blocks)
        if (BlockArrayNodeFilter(Int32.Parse(pbBlock.BlockNo), "PB", "", arg.Variables, arg.BlockNo, arg.Context))
        {
          varTemp = arg.Variables.GetVariable("PbValueSel", "PB", Int32.Parse(pbBlock.BlockNo));
          if (varTemp != null)
            if (varTemp.ValueInt == (int)pbValueSel.relaisVolume)
            {
              arg.Variables.GetVariable("PbDecimalPointWord", "PB", Int32.Parse(pbBlock.BlockNo)).ValueInt = fbScalingFormat;
              arg.Variables.GetVariable("PbDecimalPointWord", "PB", Int32.Parse(pbBlock.BlockNo)).SetOfflineChanged();
            }
        }

      // Overwrites arg.ValueToCheck with the stored max so the validation sees it. A valid value
      // that was marked invalidModified returns to defaultData; an invalid one is marked
      // invalidModified with Modified set to 1.
      InstanceVariable VarSkalie = arg.Variables.GetVariable("FbScalingMax", "FB", arg.BlockNo);
      arg.ValueToCheck = VarSkalie.ValueStr;
      if (FbScalingMaxValidation(arg))
      {
        if (VarSkalie.Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
          VarSkalie.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
      }
      else
      {
        VarSkalie.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
        VarSkalie.Modified = 1;
      }

      // The stored min goes through the same status update after ValueToCheck is replaced again,
      // so the caller's arg ends up holding the min string.
      VarSkalie = arg.Variables.GetVariable("FbScalingMin", "FB", arg.BlockNo);
      arg.ValueToCheck = VarSkalie.ValueStr;
      if (FbScalingMaxValidation(arg))
      {
        if (VarSkalie.Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
          VarSkalie.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
      }
      else
      {
        VarSkalie.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
        VarSkalie.Modified = 1;
      }

      return true;
    }

    [UsedVariables("FbType")]
    [DtmFunction("")]
    public bool FbTotalizerVisible(DtmMethodArgument arg)
    {
      // Only the two listed device type IDs can show the totalizer, and only when FB 1, not
      // arg.BlockNo, has FbType 8.
      if (arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391")
        if (arg.Variables.GetVariable("FbType", "FB", 1).ValueInt == 8)
          return true;

      return false;
    }

    [DtmFunction("")]
    [UsedVariables("FbTotalizerEnabled")]
    public void PostEditTotalizerEnabled(DtmMethodArgument arg)
    {
      // Switching the totalizer off sets PlicscomPageIdSel to 10001. Switching it on resets the
      // pulse factor to "1" and marks unit, decimal point and scale as offline-changed without
      // changing their values.
      if (arg.Variables.GetVariable("FbTotalizerEnabled", "FB", arg.BlockNo).ValueInt == 0)
      {
        arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt = 10001;
        arg.Variables.GetVariable("PlicscomPageIdSel").SetOfflineChanged();
      }
      else
      {
        arg.Variables.GetVariable("FbTotalizerPulseFactor", "FB", arg.BlockNo).ValueStr = "1";
        arg.Variables.GetVariable("FbTotalizerPulseFactor", "FB", arg.BlockNo).SetOfflineChanged();
        arg.Variables.GetVariable("FbTotalizerUnitSel", "FB", arg.BlockNo).SetOfflineChanged();
        arg.Variables.GetVariable("FbTotalizerDecimalPointSel", "FB", arg.BlockNo).SetOfflineChanged();
        arg.Variables.GetVariable("FbTotalizerScale", "FB", arg.BlockNo).SetOfflineChanged();
      }
    }

    [UsedVariables("FbTotalizerTotalDigits")]
    [DtmFunction("")]
    public void PostEditFbTotalizerDecimalPoint(DtmMethodArgument arg)
    {
      // Any decimal point change resets the total digit count to "9".
      arg.Variables.GetVariable("FbTotalizerTotalDigits", "FB", arg.BlockNo).ValueStr = "9";
      arg.Variables.GetVariable("FbTotalizerTotalDigits", "FB", arg.BlockNo).SetOfflineChanged();
    }

    [UsedVariables("FbTotalizerPulseFactor")]
    [DtmFunction("")]
    public void PostEditFbTotalizerUnit(DtmMethodArgument arg)
    {
      // A totalizer unit change resets the pulse factor to "1".
      arg.Variables.GetVariable("FbTotalizerPulseFactor", "FB", arg.BlockNo).ValueStr = "1";
      arg.Variables.GetVariable("FbTotalizerPulseFactor", "FB", arg.BlockNo).SetOfflineChanged();
    }

    [DtmFunction("")]
    [UsedVariables("FbSensorType,FbType")]
    public void PostEditZeroPhysical(DtmMethodArgument arg)
    {
      //Bei Änderung des Nullpunkts wird der Maximalwert um die Differenz angehoben
      if (arg.Variables.GetVariable("FbSensorType", "FB", arg.BlockNo).ValueInt == 1 &&
          arg.Variables.GetVariable("FbType", "FB", arg.BlockNo).ValueInt == 3)
      {
        // PostEditOldValue holds the value before the edit and ValueToCheck the entered one. If
        // the stored min differs from the old value, the max moves by the same amount, which keeps
        // the span. Example: old 0, new 2 and max 10 give a max of 12.
        double oldValue = DoubleParse(arg.PostEditOldValue);

        if (oldValue != arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", arg.BlockNo).ValueDbl)
        {
          double diff = DoubleParse(arg.ValueToCheck) - oldValue;
          double newWert = arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", arg.BlockNo).ValueDbl + diff;

          arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", arg.BlockNo).ValueStr = newWert.ToString();
          arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", arg.BlockNo).SetOfflineChanged();
        }
      }
    }

    [UsedVariables("FbValueSel,FbValue2Sel")]
    [DtmFunction("Messwertauswahl bei Differenzmessung")]
    public void ChangeFbValueSel(DtmMethodArgument arg)
    {
      // Copies the first value selection into the second, then runs PostEditFbTypeSel so the unit
      // fits the new selection. Nothing happens if either variable is missing.
      InstanceVariable fb1 = arg.Variables.GetVariable("FbValueSel", "FB", arg.BlockNo);
      InstanceVariable fb2 = arg.Variables.GetVariable("FbValue2Sel", "FB", arg.BlockNo);

      if (fb1 != null && fb2 != null)
      {
        fb2.ValueInt = fb1.ValueInt;
        fb2.SetOfflineChanged();
        PostEditFbTypeSel(arg);
      }
    }

    [UsedVariables("FbType")]
    [DtmFunction("FB Anwendung geändert")]
    public void PostEditFbTypeSel(DtmMethodArgument arg)
    {
      // If the current unit code is not an item name in FbUnitList, the first list item is applied
      // through ChangeVariable, which needs the list to hold at least one item. The unit is marked
      // offline-changed in both cases.
      SelectionList unitList = FbUnitList(arg);
      int blockUnit = arg.Variables.GetVariable("FbUnitSel", "FB", arg.BlockNo).ValueInt;
      if (unitList.Items.GetItemByName(blockUnit.ToString()) == null)
        ChangeVariable("FbUnitSel", "FB", arg.BlockNo, unitList.Items[0].NumValue.ToString(), arg, arg.ParameterList);
      arg.Variables.GetVariable("FbUnitSel", "FB", arg.BlockNo).SetOfflineChanged();


      // Whenever CheckIfDifDurchfluss is true, the percent range is reset to 0 to 100.
      if (CheckIfDifDurchfluss(arg))
      {
        arg.Variables.GetVariable("FbAdjustMaxPercent", "FB", arg.BlockNo).ValueDbl = 100.0;
        arg.Variables.GetVariable("FbAdjustMaxPercent", "FB", arg.BlockNo).SetOfflineChanged();
        arg.Variables.GetVariable("FbAdjustMinPercent", "FB", arg.BlockNo).ValueDbl = 0.0;
        arg.Variables.GetVariable("FbAdjustMinPercent", "FB", arg.BlockNo).SetOfflineChanged();
      }
    }

    [DtmFunction("")]
    public bool NewEbValueSel(DtmMethodArgument arg)
    {
      // Asks with dictionary text 6051 and OK/Cancel buttons. Only OK resets block arg.BlockNo
      // through SetMstDefaultValues, and the method returns true either way.
      VvoDialogResult result = arg.Context.VvoFdtMessageBox(arg.Dictionary.Text("6051"),
             VvoMessageBoxButtons.OKCancel, VvoMessageBoxIcon.Question, VvoMessageBoxDefaultButton.Button1);
      if (result == VvoDialogResult.OK)
        BlockBuilder.SetMstDefaultValues(arg.BlockNo, arg.Variables);

      return true;
    }

    [UsedVariables("FbLinearisationTypeSel")]
    [DtmFunction("gibt an welche Linearisierungskurve zugeordnet ist")]
    public int GetAssignedLinCurve(DtmMethodArgument arg)
    {
      // Selections at or above the fbLinearisationSel member compared here are returned as they
      // are; lower values and a missing variable give Linear.
      InstanceVariable var = arg.Variables.GetVariable("FbLinearisationTypeSel", "FB", arg.BlockNo);
      if (var != null)
        if (var.ValueInt >= (int)fbLinearisationSel.VEGASON)
          return var.ValueInt;

      return (int)fbLinearisationSel.Linear;
    }

    [UsedVariables("FbType")]
    [DtmFunction("FB ist Differenzmessung")]
    public bool IsFbDifference(DtmMethodArgument arg)
    {
      // FbType 7 marks a difference FB; a missing variable counts as not difference.
      InstanceVariable var = arg.Variables.GetVariable("FbType", "FB", arg.BlockNo);
      if (var != null)
        return var.ValueInt == 7;
      else
        return false;
    }

    [DtmFunction("FB ist nicht Differenzmessung")]
    [UsedVariables("FbType")]
    public bool IsNotFbDifference(DtmMethodArgument arg)
    {
      // Also returns true when the FbType variable is missing.
      return !IsFbDifference(arg);
    }

    [UsedVariables("")]
    [DtmFunction("FB Eingänge Differenzmessung")]
    public void SetDifferenceFbInputOrder(DtmMethodArgument arg)
    {
      // FbDifferenceOrder 1 feeds FB 1 into the first input and FB 2 into the second; any other
      // value swaps them.
      if (arg.Variables.GetVariable("FbDifferenceOrder", "FB", arg.BlockNo).ValueInt == 1)
      {
        arg.Variables.GetVariable("FbSourceBlock", "FB", arg.BlockNo).ValueInt = 1;
        arg.Variables.GetVariable("FbSourceBlock2", "FB", arg.BlockNo).ValueInt = 2;
        arg.Variables.GetVariable("FbSourceBlock", "FB", arg.BlockNo).SetOfflineChanged();
        arg.Variables.GetVariable("FbSourceBlock2", "FB", arg.BlockNo).SetOfflineChanged();
      }
      else
      {
        arg.Variables.GetVariable("FbSourceBlock", "FB", arg.BlockNo).ValueInt = 2;
        arg.Variables.GetVariable("FbSourceBlock2", "FB", arg.BlockNo).ValueInt = 1;
        arg.Variables.GetVariable("FbSourceBlock", "FB", arg.BlockNo).SetOfflineChanged();
        arg.Variables.GetVariable("FbSourceBlock2", "FB", arg.BlockNo).SetOfflineChanged();
      }
    }

    [UsedVariables("")]
    [DtmFunction("PreEdit FB Eingänge Differenzmessung")]
    public void GetDifferenceFbInputOrder(DtmMethodArgument arg)
    {
      // Seeds FbDifferenceOrder from the current first source block, so source 1 gives order 1 and
      // source 2 gives order 2. SetDifferenceFbInputOrder maps these back to the same inputs. This
      // write is not marked offline-changed.
      arg.Variables.GetVariable("FbDifferenceOrder", "FB", arg.BlockNo).ValueInt =
        arg.Variables.GetVariable("FbSourceBlock", "FB", arg.BlockNo).ValueInt;
    }

    #endregion

  }
}
