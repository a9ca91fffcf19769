/*
 * Answers two kinds of questions for the device description tooling: whether an
 * application-specific menu page is shown, and which entries a selection list offers. The
 * visibility methods read the ProbeFlex_Type variable, cast it to ProbeTypesFlex and return true
 * only for the probe types named in their switch. The interface variants for vessel and bypass
 * reuse the level variants. The list builders decode arg.Context.DeviceTypeId into a
 * ZalvarenSubDeviceId, branch on its measuring type (puls, flex, son) and fill a SelectionList
 * with value codes and dictionary texts. Throughout, arg.GenerateMaxEnumList widens a list to
 * every value it can hold, while arg.AssistantMode disables or drops entries.
 */
#region Using directives

using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

#endregion
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Reference-Klasse
    /// </summary>
    public partial class P3PulsFlexFunctions : P3Functions {

        /// <summary>
        /// Applikationsspezifische Freigabe der Menüseite für Level-Assistent (Kundenbaum)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("")]
        [DtmFunction("")]
        [UsedVariables("ProbeFlex_Type")]
        public virtual bool IsApplicationVisibleLevel(DtmMethodArgument arg)
        {
            // Starts hidden, and only a matching case below turns it on. Any probe type not
            // listed, including an integer that matches no ProbeTypesFlex member, therefore yields
            // false.
            bool AppLevel_Visible = false;
            // The probe type is stored as an integer and cast straight to the enum. ProbeFlex_Type
            // is expected to exist in arg.Variables, as the UsedVariables attribute declares.
            ProbeTypesFlex P3Flex_device_value = (ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;

            // Five coaxial probe types enable the level assistant page, and every rod and cable
            // type falls through to default. Each case sets the same value, so supporting another
            // probe type means adding one more case that sets true.
            switch (P3Flex_device_value)
            {
                case ProbeTypesFlex.Coax_dia_21x8mm:
                    {
                        AppLevel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_42x16mm:
                    {
                        AppLevel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_42x16mm_HT:
                    {
                        AppLevel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_21x6mm_HT:
                    {
                        AppLevel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_42x16mm_HT_Ref:     
                    {
                        AppLevel_Visible = true;
                        break;
                    }

                // Reached for every non-coax probe type, for example Rod_dia_8mm or Cable_dia_4mm,
                // which the vessel and bypass methods below accept instead.
                default:
                    {
                        AppLevel_Visible = false;
                        break;
                    }
            }
            return AppLevel_Visible;
        }

        /// <summary>
        /// Applikationsspezifische Freigabe der Menüseite für Schnittstellen-Parametrierung (Kundenbaum)
        /// </summary>
        [UsedVariables("ProbeFlex_Type")]
        [DtmFunction("")]
        [UsedFunctions("")]
        public virtual bool IsApplicationVisibleInterface(DtmMethodArgument arg)
        {
            // Uses exactly the same five coax types as IsApplicationVisibleLevel, so the level and
            // interface pages appear together. A change to one probe list needs the same change in
            // the other to keep them paired.
            bool AppInterface_Visible = false;
            ProbeTypesFlex P3Flex_device_value = (ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;

            switch (P3Flex_device_value)
            {
                case ProbeTypesFlex.Coax_dia_21x8mm:
                    {
                        AppInterface_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_42x16mm:
                    {
                        AppInterface_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_42x16mm_HT:
                    {
                        AppInterface_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_21x6mm_HT:
                    {
                        AppInterface_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Coax_dia_42x16mm_HT_Ref:
                    {
                        AppInterface_Visible = true;
                        break;
                    }
                // Rod and cable probes, and any unlisted value, hide the interface page.
                default:
                    {
                        AppInterface_Visible = false;
                        break;
                    }
            }
            return AppInterface_Visible;
        }
    
        /// <summary>
        /// Applikationsspezifische Freigabe der Menüseite für Level-Assistent (Kundenbaum) für Behälter
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("ProbeFlex_Type")]
        [UsedFunctions("")]
        public virtual bool IsApplicationVisibleLevelVessel(DtmMethodArgument arg)
        {
            // Enables the vessel level page for rod and cable probes only. No coax type appears in
            // its cases, so for any probe at most one of IsApplicationVisibleLevel and this method
            // returns true.
            bool AppLevelVessel_Visible = false;
            ProbeTypesFlex P3Flex_device_value = (ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;

            // Twenty probe types are accepted: six rod types and fourteen cable types. No _Ref
            // variant is listed, so Rod_dia_16mm_HT_Ref or Cable_dia_2mm_CW_HT_Ref returns false
            // for the vessel page.
            switch (P3Flex_device_value)
            {
                case ProbeTypesFlex.Rod_dia_8mm:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_8mm_hygienic:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_10mm_coated:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_12mm:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_16mm:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_16mm_HT:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_CW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_GW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_CW_HT:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_GW_HT:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_GW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_CW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_GW_HT:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_CW_HT:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_solids_GW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_coated_GW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_6mm_solids_GW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_6mm_coated_GW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_11mm_coated_GW:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm:
                    {
                        AppLevelVessel_Visible = true;
                        break;
                    }
                // All coax types and all _Ref variants end here with the page hidden.
                default:
                    {
                        AppLevelVessel_Visible = false;
                        break;
                    }
            }
            return AppLevelVessel_Visible;
        }

        /// <summary>
        /// Applikationsspezifische Freigabe der Menüseite für Level-Assistent (Kundenbaum) für Bypass/Standrohr
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("ProbeFlex_Type")]
        public virtual bool IsApplicationVisibleLevelBypass(DtmMethodArgument arg)
        {
            // Accepts the rod and cable types of the vessel page plus five _Ref variants, but not
            // Cable_dia_6mm_coated_GW or Cable_dia_11mm_coated_GW. Rod_dia_12mm shows both vessel
            // and bypass pages. Cable_dia_4mm_GW_HT_Ref shows only the bypass page.
            // Cable_dia_11mm_coated_GW shows only the vessel page.
            bool AppLevelBypass_Visible = false;
            ProbeTypesFlex P3Flex_device_value = (ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;

            // Twenty-three cases in all: seven rod types and sixteen cable types.
            switch (P3Flex_device_value)
            {
                case ProbeTypesFlex.Rod_dia_8mm:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_8mm_hygienic:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_10mm_coated:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_12mm:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_16mm:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Rod_dia_16mm_HT:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                // The first of the five _Ref variants that this method accepts and
                // IsApplicationVisibleLevelVessel does not.
                case ProbeTypesFlex.Rod_dia_16mm_HT_Ref:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_CW:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_GW:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_CW_HT:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_GW_HT:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_CW_HT_Ref:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_2mm_GW_HT_Ref:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_GW:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_CW:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_GW_HT:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_CW_HT:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_CW_HT_Ref:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_GW_HT_Ref:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_solids_GW:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm_coated_GW:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_6mm_solids_GW:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }
                case ProbeTypesFlex.Cable_dia_4mm:
                    {
                        AppLevelBypass_Visible = true;
                        break;
                    }

                // Coax types and the two coated cable types with 6 mm and 11 mm diameter end here.
                default:
                    {
                        AppLevelBypass_Visible = false;
                        break;
                    }
            }
            return AppLevelBypass_Visible;
        }

        /// <summary>
        /// Shows the vessel interface page under the same probe-type rule as the vessel level page
        /// by calling IsApplicationVisibleLevelVessel with the same argument. The UsedFunctions
        /// attribute records that dependency, and editing the vessel probe list changes both pages.
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("IsApplicationVisibleLevelVessel")]
        [UsedVariables("")]
        public virtual bool IsApplicationVisibleInterfaceVessel(DtmMethodArgument arg)
        {
            bool AppInterfaceVessel_Visible = false;
            AppInterfaceVessel_Visible = IsApplicationVisibleLevelVessel(arg);
            return AppInterfaceVessel_Visible;
        }

    	
        /// <summary>
        /// Same pattern for bypass: delegates to IsApplicationVisibleLevelBypass, so the bypass
        /// interface page follows the bypass probe list exactly, including its _Ref types.
        /// </summary>
        [UsedFunctions("IsApplicationVisibleLevelBypass")]
        [DtmFunction("")]
        [UsedVariables("")]
        public virtual bool IsApplicationVisibleInterfaceBypass(DtmMethodArgument arg)
        {
            bool AppInterfaceBypass_Visible = false;
            AppInterfaceBypass_Visible = IsApplicationVisibleLevelBypass(arg);
            return AppInterfaceBypass_Visible;
        }

        /// <summary>
        /// Shows the demonstration page only outside assistant mode. It reads no device variable,
        /// so the probe type has no effect on it.
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public virtual bool IsApplicationVisibleDemonstaration(DtmMethodArgument arg)
        {
            bool AppDemonstration_Visible = false;
            // With AssistantMode true the result keeps its initial false.
            if (!arg.AssistantMode) AppDemonstration_Visible = true;
            return AppDemonstration_Visible;
        }

        #region **** HART ****
        #region **** HART Basis ****
        #region DD-Variablen

        /// <summary>
        /// Auswahlliste der verfügbaren Applikationstypen
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("")]
        [DDExportableList()]
        [UsedFunctions("")]
        public SelectionList ApplicationTypeSolids(DtmMethodArgument arg)
        {
            // Builds the application type list for the device's measuring type, with integer codes
            // running contiguously from 0. Puls gets six entries (0 to 5), flex three (0 to 2),
            // and son none.
            SelectionList list = new SelectionList();
            // The measuring type is decoded from DeviceTypeId on every call, as in each list
            // builder below, so the list always follows the device the argument refers to.
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (NewDevType.MeasType)
            {
                // Texts are looked up through arg.Dictionary at call time, so the displayed text
                // follows the dictionary in use while the codes stay fixed.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("4521")));
                    list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("4522")));
                    list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("userA_sId_387")));
                    list.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("userA_sId_388")));
                    list.Items.Add(new SelctionListItem(4, arg.Dictionary.Text("userA_sId_389")));
                    list.Items.Add(new SelctionListItem(5, arg.Dictionary.Text("userA_sId_386")));
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("userB_sId_120105_160802")));
                    list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("userB_sId_120105_160816")));
                    list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("userB_sId_120217_155103")));
                    break;

                // A son device, and any measuring type without a case here, returns the list empty
                // rather than null, so callers always receive a SelectionList.
                case ZalvarenSubDeviceId.MeasuringTypes.son: // not supported by this device
                    break;
            }
            return list;
        }
        /// <summary>
        /// Auswahlliste der verfügbaren Arten von Applikationen, um Flüssigkeiten zu messen.
        /// </summary>
        [DtmFunction("")]
        [DDExportableList()]
        [UsedVariables("")]
        [UsedFunctions("IsWL61")]
        public SelectionList MediumLiquids(DtmMethodArgument arg)
        {
            // Puls lists codes 0, 1, 2 in ascending order and flex lists the same three codes as
            // 2, 1, 0. Each text travels with its own code, so the display order can differ per
            // type without changing which code a text belongs to.
            SelectionList list = new SelectionList();
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (NewDevType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    // On a WL61 device only code 2 remains for puls. GenerateMaxEnumList restores
                    // codes 0 and 1 so the exported list covers every value any puls variant can
                    // hold. For example, a WL61 without the flag gets one entry and any other puls
                    // device gets three.
                    if (arg.GenerateMaxEnumList || !IsWL61(arg.Context.DeviceTypeId))
                    {
                        list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userB_sId_120323_090844")));
                        list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_120112_135752")));
                    }
                    // Added for every puls device, so a puls list is never empty.
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userB_sId_120323_092505")));
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userB_sId_120112_135821")));
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_120112_135752")));
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userB_sId_120112_135702")));
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.son: // not supported by this device
                    break;
            }
            return list;
        }

        /// <summary>
        /// Auswahlliste der verfügbaren Applikationen, um Feststoffe zu messen
        /// </summary>
        [UsedVariables("")]
        [DDExportableList()]
        [DtmFunction("")]
        [UsedFunctions("")]
        public SelectionList MediumSolids(DtmMethodArgument arg)
        {
            // Same shape as MediumLiquids without the WL61 rule: three fixed codes 0 to 2,
            // ascending for puls, descending for flex, and none for son.
            SelectionList list = new SelectionList();
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (NewDevType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("4513")));
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("4514")));
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4515")));
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userB_sId_120418_102828")));
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_120112_140142")));
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userB_sId_120112_140053")));
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.son: // not supported by this device
                    break;
            }
            return list;
        }

        /// <summary>
        /// Auswahlliste der verfügbaren Absenkungen der Behälterdecke.
        /// </summary>
        [DDExportableList()]
        [UsedFunctions("")]
        [DtmFunction("")]
        [UsedVariables("")]
        public SelectionList VesselTopLiquids(DtmMethodArgument arg)
        {
            // Independent of device type, mode and variables. Codes 0 and 1 share dictionary keys
            // with the same codes in VesselBottomLiquids, so one code shows one text in both
            // lists.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("106550000")));//keine
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userA_sId_278")));
            return list;
        }

        /// <summary>
        /// Auswahlliste der verfügbaren Geormetrien des Behältermantels für Flüssigkeiten.
        /// </summary>
        [DDExportableList()]
        [UsedFunctions("")]
        [DtmFunction("")]
        [UsedVariables("")]
        public SelectionList VesselBottomLiquids(DtmMethodArgument arg)
        {
            // Four contiguous codes 0 to 3. Codes 0, 2 and 3 reuse the texts that
            // VesselBottomSolids shows for the same codes.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("106550000")));//keine
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userA_sId_278")));
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_279")));
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userA_sId_280")));

            return list;
        }

        /// <summary>
        /// Auswahlliste der verfügbaren Geormetrien des Behältermantels für Feststoffe
        /// </summary>
        [DtmFunction("")]
        [DDExportableList()]
        [UsedVariables("")]
        [UsedFunctions("")]
        public SelectionList VesselBottomSolids(DtmMethodArgument arg)
        {
            // Code 1 is left out, so the list holds 0, 2 and 3. Because the codes are not
            // renumbered, a stored value means the same geometry for liquids and solids.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("106550000")));// "Ohne"
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_279")));
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userA_sId_280")));
            return list;
        }


        /// <summary>
        /// Auswahlliste der einstellbaren Einheiten für die eine Messgröße (z.B. Distanz).
        /// </summary>
        [DDExportableUnitList()]
        [UsedVariables("")]
        [UsedFunctions("UnitList.GetUnitCodeFromHart,IsFlexRevision2,CheckSiLimited")]
        [DtmFunction("")]
        public SelectionList PhysicalUnitList(DtmMethodArgument arg)
        {
            // Unit texts come from the unit table selected in the device type data. The list
            // values are codes converted by UnitList.GetUnitCodeFromHart for arg.Context.
            UnitList Units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            SelectionList tSelList = new SelectionList();
            tSelList.Size = "2"; // darstellungsbreite: maximal 2 Stellen
            // Starts empty so that a son device, or any measuring type without a case, still hands
            // an empty array to CheckSiLimited and yields an empty list.
            int[] hart_codes = new int[0];
            switch (new ZalvarenSubDeviceId(arg.Context.DeviceTypeId).MeasType)
            {
                // Puls offers two units, converted from HART codes 45 and 44, in that order.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    hart_codes = new int[] {
                        UnitList.GetUnitCodeFromHart(45,arg.Context),
                        UnitList.GetUnitCodeFromHart(44,arg.Context)
                    };
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    // Flex revision 2 inserts the unit converted from HART code 47 as the second
                    // entry, giving four entries. GenerateMaxEnumList forces this four-entry list
                    // so an export holds every code. Other flex devices get three entries: 49, 45,
                    // 44.
                    if (IsFlexRevision2(arg) || arg.GenerateMaxEnumList)
                    {
                        hart_codes = new int[]{
                            UnitList.GetUnitCodeFromHart(49,arg.Context), 
                            UnitList.GetUnitCodeFromHart(47,arg.Context), 
                            UnitList.GetUnitCodeFromHart(45,arg.Context), 
                            UnitList.GetUnitCodeFromHart(44,arg.Context)
                        };
                    }
                    else
                    {
                        hart_codes = new int[]{
                            UnitList.GetUnitCodeFromHart(49,arg.Context), 
                            UnitList.GetUnitCodeFromHart(45,arg.Context), 
                            UnitList.GetUnitCodeFromHart(44,arg.Context)
                        };
                    }
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.son:// not supported to this device
                    break;
            }
            // The array is replaced by what CheckSiLimited returns for arg, and only that result
            // is listed. The loop uses the returned length, so an empty result gives an empty
            // list.
            hart_codes = CheckSiLimited(hart_codes, arg);
            // Each entry's value is the unit code as a string, and its text is that code's name
            // from the unit table, so the value and text of an entry always come from the same
            // code.
            for (int x = 0; x < hart_codes.Length; x++) tSelList.Items.Add(
                new SelctionListItem(hart_codes[x].ToString(), Units.Unit(hart_codes[x])));
            return tSelList;
        }

        /// <summary>
        /// Auswahlliste für die einstellbaren Einheiten für Temperaturen.
        /// </summary>        
        [DtmFunction("Einheitenliste für Temperaturmessstelle")]
        [DDExportableUnitList()]
        [UsedFunctions("UnitList.GetUnitCodeFromHart,CheckSiLimited")]
        [UsedVariables("")]
        public override SelectionList TemperatureUnitList(DtmMethodArgument arg)
        {
            // Same procedure as PhysicalUnitList, but with one fixed set of three codes converted
            // from HART codes 32, 33 and 35. There is no switch on MeasType, so every device type,
            // son included, gets these units before CheckSiLimited.
            UnitList Units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            SelectionList tSelList = new SelectionList();
            tSelList.Size = "2"; // darstellungsbreite: maximal 2 Stellen
            int[] hart_codes = new int[] {
                        UnitList.GetUnitCodeFromHart(32,arg.Context),
                        UnitList.GetUnitCodeFromHart(33,arg.Context),
                        UnitList.GetUnitCodeFromHart(35,arg.Context)
            };

            hart_codes = CheckSiLimited(hart_codes, arg);
            for (int x = 0; x < hart_codes.Length; x++) tSelList.Items.Add(
                new SelctionListItem(hart_codes[x].ToString(), Units.Unit(hart_codes[x])));
            return tSelList;
        }

        /// <summary>
        /// Auswahlliste für Strom-Ausgangsmodi (2 Auswahmöglichkeiten).
        /// </summary>
        [UsedFunctions("")]
        [DDExportableList()]
        [UsedVariables("ApprovalWhg")]
        [DtmFunction("Stromausgang: Ausgangskennlinie")]
        public override SelectionList CurrentModeList(DtmMethodArgument arg)
        {
            // Offers the current output mode for puls and flex. For son and any other measuring
            // type the list stays empty.
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            SelectionList list = new SelectionList();
            bool WHGApproval = false;
            // If ApprovalWhg is missing, WHGApproval stays false and both modes are offered. Only
            // the exact string "1" counts as approved.
            InstanceVariable tmpV = arg.Variables.GetVariable("ApprovalWhg");
            if (tmpV != null)
                WHGApproval = (tmpV.ValueStr == "1");

            switch (NewDevType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("7059")));//"4 mA ... 20 mA"
                    // With WHG approval the list shrinks to code 0 alone, unless
                    // GenerateMaxEnumList asks for the complete list.
                    if (!WHGApproval || arg.GenerateMaxEnumList)
                        list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("3570")));//"fest 4 mA"
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userB_sId_120418_115803")));//"4 mA ... 20 mA"
                    if (!WHGApproval || arg.GenerateMaxEnumList)
                        list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_120418_134308")));//"fest 4 mA"
                    break;
            }
            return list;
        }

        /// <summary>
        /// Auswahlliste für die Strom-Ausgangsverhalten (Fehlerverhalten).
        /// </summary>
        [DtmFunction("Stromausgang: Verhalten bei Störung")]
        [UsedVariables("")]
        [UsedFunctions("IsNotSilOrWhg,IsNotSIL,IsNotWHG")]
        [DDExportableList()]
        public override SelectionList ErrorCurrentTypeList(DtmMethodArgument arg)
        {
            // Entries added with a BoolFunction and arg carry a condition, and the final
            // FilterVisibleItems call receives GenerateMaxEnumList. The returned set therefore
            // depends on the SIL and WHG checks as well as on the export flag, and it is a
            // filtered list rather than list itself.
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

            SelectionList list = new SelectionList();
            switch (NewDevType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    // For puls, code 2 is unconditional. Code 3 depends on IsNotSilOrWhg, code 1
                    // on IsNotSIL and code 0 on IsNotWHG.
                    list.Items.Add(new SelctionListItem("2", "22 mA"));
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("3572")), new BoolFunction(IsNotSilOrWhg), arg);
                    list.Items.Add(new SelctionListItem("1", "20.5 mA"), new BoolFunction(IsNotSIL), arg);
                    list.Items.Add(new SelctionListItem("0", "< 3.6 mA"), new BoolFunction(IsNotWHG), arg);
                    break;
                // For flex, codes 4 and 0 are unconditional and only code 3 depends on
                // IsNotSilOrWhg. Flex uses code 4 where puls offers codes 2 and 1.
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    list.Items.Add(new SelctionListItem("4", ">=21 mA"));
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_120109_100222")), new BoolFunction(IsNotSilOrWhg), arg);
                    list.Items.Add(new SelctionListItem("0", "<= 3.6 mA"));
                    break;
            }
            return list.FilterVisibleItems(arg.GenerateMaxEnumList);
        }

        /// <summary>
        /// Nur für den 2.Stromausgang: Auswahlliste für das Verhalten des Stromausgangs im Störungsfall
        /// </summary>
        [UsedFunctions("IsNotWHG")]
        [DDExportableList()]
        [DtmFunction("Nur für den 2.Stromausgang: Auswahlliste für Verhalten bei Störung")]
        [UsedVariables("")]
        public override SelectionList ErrorCurrent2TypeList(DtmMethodArgument arg)
        {
            // For the second current output the conditions use only IsNotWHG. SIL approval
            // therefore removes no entry here, unlike in ErrorCurrentTypeList.
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            SelectionList list = new SelectionList();
            switch (NewDevType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    // For puls, codes 2 and 1 are kept unconditionally, while codes 3 and 0 depend
                    // on IsNotWHG.
                    list.Items.Add(new SelctionListItem("2", "22 mA"));
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_120109_100222")), new BoolFunction(IsNotWHG), arg);
                    list.Items.Add(new SelctionListItem("1", "20.5 mA"));
                    list.Items.Add(new SelctionListItem("0", "<= 3.6 mA"), new BoolFunction(IsNotWHG), arg);
                    break;
                // Flex matches ErrorCurrentTypeList except that code 3 depends on IsNotWHG instead
                // of IsNotSilOrWhg.
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    list.Items.Add(new SelctionListItem("4", ">=21 mA"));
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_120109_100222")), new BoolFunction(IsNotWHG), arg);
                    list.Items.Add(new SelctionListItem("0", "<= 3.6 mA"));
                    break;
            }

            return list.FilterVisibleItems(arg.GenerateMaxEnumList);
        }

        /// <summary>
        /// Auswahlliste für verschiedene Füllstanddarstellungen (Linearisierung)
        /// Intern wird hier auch der Schleusenmodus einstellbar gemacht, da in der DD ansonsten keine globale Einstellung für den 2. Stromausgang bzw.HART-Gerät existiert.
        /// </summary>
        [UsedFunctions("")]
        [DDExportableList()]
        [DtmFunction("")]
        [UsedVariables("")]
        public override SelectionList Linearisierung(DtmMethodArgument arg)
        {
            // In assistant mode enable is false, so values 5, 6, 8 and 128 are listed but disabled.
            // Level, volume and distance stay selectable. The value codes are not contiguous, so
            // they must not be treated as indexes.
            bool enable = !arg.AssistantMode;
            // The same seven codes are built for every device type. Only the enable flag of the
            // last four varies, and only with AssistantMode.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3003")));//Füllstand
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("3004")));//Volumen
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("1039")));//Abstand
            list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("11072"), enable));//linearisiertes Volumen
            list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("11062"), enable));//linearisierte Masse
            list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("3014"), enable));//Masse
            list.Items.Add(new SelctionListItem("128", arg.Dictionary.Text("3007"), enable));//über Tabelle
            return list;
        }
        #endregion

        #region DD-Variablen-Verknüpfung im Hauptfenster

        /// <summary>
        /// Auswahlliste für Hauptmesswert
        /// </summary>
        [UsedVariables("ApprovalSil")]
        [UsedFunctions("DeviceVariableCodeList,IsInterfaceApp")]
        [DtmFunction("")]
        public SelectionList DeviceVariableCodeListPV(DtmMethodArgument arg)
        {
            // Puls uses DeviceVariableCodeList unchanged. Flex either builds a reduced list under
            // SIL approval or reuses DeviceVariableCodeList, and afterwards sets the enable flag
            // of every entry.
            SelectionList list = new SelectionList();
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes ntype = NewDevType.BusType;
            ZalvarenSubDeviceId.MeasuringTypes mtype = NewDevType.MeasType;

            switch (NewDevType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    list = DeviceVariableCodeList(arg);
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    // Under SIL approval flex offers only code 2, plus code 8 in an interface
                    // application. ApprovalSil is read directly, so the variable has to be present
                    // for flex devices.
                    if (arg.Variables.GetVariable("ApprovalSil").ValueStr == "1")
                    {
                        list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userB_sId_120313_080132")));
                        if (IsInterfaceApp(arg)) list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("userB_sId_120312_175718")));
                    }
                    else list = DeviceVariableCodeList(arg);

                    ///Im gestoppten Menü Werte als nicht wählbar markieren (ausgegraut)
                    foreach (SelctionListItem p3fbar in list.Items)
                    {
                        // Codes 2 and 8 stay selectable in every mode, and any other entry is
                        // enabled only outside assistant mode. This overrides the enable state
                        // DeviceVariableCodeList gave the entry. For example, in assistant mode a
                        // non-interface list ends with only code 2 enabled, since it contains no
                        // code 8.
                        if (p3fbar.NumValue == 2 || p3fbar.NumValue == 8) p3fbar.Enabled = true;
                        else p3fbar.Enabled = (!arg.AssistantMode);
                    }

                    break;
            }
            // Son and other measuring types return the empty list.
            return list;
        }
        /// <summary>
        /// Auswahlliste für die Messgröße (Hauptmesswert)
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("IsInterfaceApp")]
        [DDExportableList()]
        [UsedVariables("")]
        public SelectionList DeviceVariableCodeList(DtmMethodArgument arg)
        {
            // Puls has five fixed codes 0 to 4. Flex has fourteen entries in an interface
            // application and eight otherwise, in both modes. Son returns an empty list.
            SelectionList list = new SelectionList();
            ZalvarenSubDeviceId NewDevType = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes ntype = NewDevType.BusType;
            ZalvarenSubDeviceId.MeasuringTypes mtype = NewDevType.MeasType;

            switch (NewDevType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("8")));//"Abstand" 
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("9")));//"Füllstand"
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("11")));//"Volumen" 
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("10")));//"Masse"
                    list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("2003")));//"Grenze"
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    // Inside the assistant branch enable is always false. Every entry built with
                    // it is shown but disabled, so in an interface application only values 8 and 2
                    // stay selectable there.
                    bool enable = (!arg.AssistantMode);
                    // The nested if has no braces. The first else belongs to the inner
                    // IsInterfaceApp check and the second else to the outer AssistantMode check,
                    // giving three blocks: assistant with interface, assistant without interface,
                    // and not assistant.
                    if (arg.AssistantMode)
                        if (IsInterfaceApp(arg))
                        {
                            list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("userB_sId_120312_175433"), enable));//"Gesamtabstand"  
                            list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("userB_sId_120312_175718")));//"Dichte"  
                            list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("userB_sId_120312_175627"), enable));//"Position Dichte"  
                            list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("userB_sId_120104_163446"), enable));//"ohne"  
                            list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("userB_sId_120312_173130"), enable));//"Höhe"  
                            list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("userB_sId_120312_175828"), enable));//"Verstellung Gesamtabstand"  
                            list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("userB_sId_120312_175900"), enable));//"Position Verstellung Gesamtabstand"  
                            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_120313_080055"), enable));//"Füllstand"  
                            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userB_sId_120313_080132")));//"Volumen"  
                            list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("userB_sId_120313_080236"), enable));//"Wiegeergebnis in Masse "  
                            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userB_sId_120105_151012"), enable));//"Abstand"  
                            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_120313_080202"), enable));//"Masse"  
                            list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("userB_sId_120312_175803"), enable));//"MW"  
                            list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("userA_sId_205"), enable));//"Position(Abstand)"  
                        }
                        else
                        {
                            // In assistant mode without an interface application, the eight
                            // entries use the constructor without the enable flag. Code 13 appears
                            // in place of the interface-only codes 6 to 12.
                            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_120313_080055")));//"Füllstand"  
                            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userB_sId_120313_080132")));//"Volumen"  
                            list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("userB_sId_120313_080236")));//"Wiegeergebnis in Masse "  
                            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userB_sId_120105_151012")));//"Abstand"  
                            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_120313_080202")));//"Masse"  
                            list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("userB_sId_120312_175803")));//"MW"  
                            list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("userA_sId_205")));//"Position(Abstand)"  
                            list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("userB_sId_120105_160052")));//"Gewicht" 
                        }
                    else
                    {
                        // Outside assistant mode the interface-only codes come first, followed by
                        // the seven shared codes in the same order as in the assistant branches.
                        // Each mode therefore produces the same set of codes for a given
                        // application; only the enable flags and order differ.
                        if (IsInterfaceApp(arg))
                        {
                            list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("userB_sId_120312_175433")));//"Gesamtabstand"  
                            list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("userB_sId_120312_175718")));//"Dichte"  
                            list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("userB_sId_120312_175627")));//"Position Dichte"  
                            list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("userB_sId_120104_163446")));//"ohne"  
                            list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("userB_sId_120312_173130")));//"Höhe"  
                            list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("userB_sId_120312_175828")));//"Verstellung Gesamtabstand"  
                            list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("userB_sId_120312_175900")));//"Position Verstellung Gesamtabstand" 
                        }
                        list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_120313_080055")));//"Füllstand"  
                        list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userB_sId_120313_080132")));//"Volumen"  
                        list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("userB_sId_120313_080236")));//"Wiegeergebnis in Masse "  
                        list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userB_sId_120105_151012")));//"Abstand"  
                        list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_120313_080202")));//"Masse"  
                        list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("userB_sId_120312_175803")));//"MW"  
                        list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("userA_sId_205")));//"Position(Abstand)"  
                        // IsInterfaceApp is evaluated again here. Its result decides between code
                        // 13 and the block of codes 6 to 12 added above, so the two never appear
                        // together.
                        if (!IsInterfaceApp(arg)) list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("userB_sId_120105_160052")));//"Gewicht"
                    }
                    break;
            }
            return list;
        }
        /// <summary>
        /// Auswahlliste für die Echokombination (Level - Assistent)
        /// </summary>
        [UsedFunctions("")]
        [DDExportableList()]
        [DtmFunction("")]
        [UsedVariables("")]
        public SelectionList EchoCombinationModeList(DtmMethodArgument arg)
        {
            // A fixed three-entry list with integer codes 0 to 2, independent of device type and
            // mode.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("30041")));//"Eigenecho";
            list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("userA_sId_335")));//"max. Echopegel";
            list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("userA_sId_352")));//"Signalecho";
            return list;
        }

        /// <summary>
        /// Auswahlliste für die Mittelwertbildung
        /// </summary>
        [UsedVariables("")]
        [DDExportableList()]
        [UsedFunctions("")]
        [DtmFunction("")]
        public SelectionList MeasurementAveragingModeList(DtmMethodArgument arg)
        {
            // A fixed four-entry list with integer codes 0 to 3. Like EchoCombinationModeList, it
            // uses the integer constructor rather than string codes.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("1543")));//"Standard"
            list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("31164")));//"Turbulenz"
            list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("userA_sId_333")));//"Mittelwert"
            list.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("userA_sId_334")));//"Minimum / Maximum"
            return list;
        }
        #endregion //DD-Variablen-Verknüpfung im Hauptfenster
        #endregion //HART Commands
        #endregion //HART
    }
}
