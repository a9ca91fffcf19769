/*
 * Binds one device-description parameter to an assistant edit control: the helper looks up the
 * parameter definition, block type and firmware version once, then evaluates the parameter's
 * properties (visibility, enabled state, format, value, unit, list items) on demand. The text box
 * and dropdown subclasses call these evaluations in Initialize and UpdateValue, and route user
 * edits back through ChangeVariable with a postEdit cause before calling UpdateStatus to set the
 * control's validity state and tooltip. Initialize must run before UpdateValue or OnValueChanged,
 * since it creates the helper those methods use.
 */
using System.Diagnostics;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Per-parameter state shared by all evaluations. Each property call builds a fresh
    /// DtmMethodArgument from these fields, and blockNo is set to 0 in the constructor with no
    /// shown code changing it.
    /// </summary>
    public class AssistentControlHelper
    {
        private InstanceVariables devData;
        private DtmContext context;
        private TextProvider dictionary;
        private Parameters paramList;
        private string parameter;
        /// <summary>
        /// Set when the definition's Dynamic property is true; GetValue then returns an empty
        /// string instead of a formatted value.
        /// </summary>
        private bool bOnlineDataRequired;
        private int blockNo;
        private Parameter parameterDef;
        private InstanceVariables.BlockTypes blockType;
        /// <summary>
        /// Firmware version from the FirmwareVersion variable; it stays 0 when that variable is
        /// absent and is checked by IsEnabled through CheckVersion.
        /// </summary>
        private int version;
        /// <summary>
        /// Holds the SelectionList returned by the last PopulateListItems call; it is null before
        /// the first call and when the list function returned null.
        /// </summary>
        private SelectionList list;
        /// <summary>
        /// Copied onto the arguments built in IsEnabled and PopulateListItems, but not onto those
        /// built by the other methods.
        /// </summary>
        private bool assistantMode;

        public SelectionList List
        {
            get { return (list); }
        }

        public AssistentControlHelper(string parameter, DtmMethodArgument arg)
        {
            blockNo = 0;

            this.parameter = parameter;
            devData = arg.Variables;

            context = arg.Context;
            dictionary = arg.Dictionary;
            paramList = arg.ParameterList;

            assistantMode = arg.AssistantMode;

            parameterDef = arg.ParameterList.Items.GetItemByName(parameter);
            assistantMode = arg.AssistantMode;
            if (parameterDef != null)
            {
                // A missing Dynamic property defaults to false, so the parameter is treated as
                // offline-readable.
                if ((bool)parameterDef.GetPropertyValue("Dynamic", false))
                    bOnlineDataRequired = true;

                blockType = InstanceVariables.StringToBlockTypes(
                    (string)parameterDef.GetPropertyValue("BlockType", null,
                    null, null, "", 0, "none"));
            }

            blockType = InstanceVariables.StringToBlockTypes((string)parameterDef.GetPropertyValue("BlockType", null, null, null, "", 0, "none"));

            // The version read here is later used in IsEnabled.
            InstanceVariable version_var = devData.GetVariable("FirmwareVersion");
            if (version_var != null)
            {
                version = version_var.ValueInt;
            }
        }

        public bool IsVisible()
        {
            // A missing Visible property, or a method that returns null, yields the default true.
            bool visible = (bool)resolveFunction(parameterDef.PropertyList.GetItemByName("Visible"), true);

            return (visible);
        }

        public bool IsEnabled()
        {
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
            arg.AssistantMode = assistantMode;

            bool enabled = (bool)parameterDef.GetPropertyValue("Enabled", true, "", arg);
            // A true Enabled property still gives a disabled control if the version check fails.
            enabled = enabled && parameterDef.CheckVersion(version);

            return (enabled);
        }

        public int GetFormatInfo()
        {
            // Defaults to 4 when FormatInfo is absent; UpdateStatus compares integer input length
            // against this value.
            int formatInfo = (int)parameterDef.GetPropertyValue("FormatInfo", context, devData, dictionary, blockType.ToString(), blockNo, 4);

            return (formatInfo);
        }

        public Format GetFormat()
        {
            // The default Format.Integer is passed as an int and cast back to Format.
            Format format = (Format)parameterDef.GetPropertyValue("Format", context, devData, dictionary, blockType.ToString(), blockNo, (int)Format.Integer);

            return (format);
        }

        public string GetValue()
        {
            InstanceVariable newVar = devData.GetVariable(parameter);

            string val = "";

            // With ListFunction absent the value is formatted by parameter name; with it present
            // the variable itself and the block type are passed.
            if (!bOnlineDataRequired)
            {
                if (parameterDef.PropertyList.GetItemByName("ListFunction") == null)
                    val = DocumentationUtil.FormattedVariableValue(parameter, context, devData, parameterDef, dictionary, blockNo);
                else
                    val = DocumentationUtil.FormattedVariableValue(newVar, context, devData, parameterDef, dictionary, blockNo, blockType.ToString());
            }

            return (val);
        }

        public int GetValueId()
        {
            InstanceVariable newVar = devData.GetVariable(parameter);

            // Used as the selected id of a dropdown, so the variable's integer value must match a
            // list item's Name.
            return (newVar.ValueInt);
        }

        public void PopulateListItems(sgDropdownList newField, int selectedId)
        {
            ElementPropertyMethod prop = parameterDef.PropertyList.GetItemByName("ListFunction")
                    as ElementPropertyMethod;

            // Only a ListFunction that is a method property is handled; the field is cleared
            // first, so a repeated call replaces the items rather than appending to them.
            if (prop != null)
            {
                newField.Clear();
                DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
                arg.AssistantMode = assistantMode;

                DtmMethodsBase dtmMethodsBase = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

                list = (SelectionList)dtmMethodsBase.InvokeFunction(prop.Function, arg, null);

                if (list == null)
                {
                    context.OnError("unknown SelectionList:" + prop.Function);
                }
                else
                {

                    foreach (SelctionListItem item in list.Items)
                    {
                        try
                        {
                            // Disabled items are skipped unless they are the current selection, so
                            // the current value stays shown. Example: with selectedId 3, a
                            // disabled item 3 is added and a disabled item 5 is skipped.
                            if (item.NumValue != selectedId && !item.Enabled)
                                continue;
                            // Each item's Name must parse as an int id; on a parse failure the
                            // loop stops, keeping the items added so far.
                            newField.Add(int.Parse(item.Name), item.Label);
                        }
                        catch
                        {
                            Debug.WriteLine("invalid selection list item:"+ item.Label);
                            break;
                        }
                    }
                    // Set after filling so the id refers to an item already present.
                    newField.CurrentValueId = selectedId;
                }
            }
        }

        public string GetUnit()
        {
            DtmMethodsBase dtmMethodsBase = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument dtmMethodArgument = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
            UnitList unitList = dtmMethodsBase.GetUnitList(dtmMethodArgument);
            // UnitCode defaults to -1; when the unit list yields an empty string, the plain Unit
            // text property is used instead.
            string unit = unitList.Unit((int)parameterDef.GetPropertyValue("UnitCode", context, devData, dictionary, blockType.ToString(), blockNo, -1));

            if (unit == "")
                unit = (string)parameterDef.GetPropertyValue("Unit", context, devData, dictionary, blockType.ToString(), blockNo, "");

            return (unit);
        }

        public void PreEditAction()
        {
            InstanceVariable var = devData.GetVariable(parameter, blockType.ToString(), blockNo);

            // Runs the PreEditAction method only for a visible parameter with a definition; the
            // function name is copied into a new method property, which is then evaluated, and its
            // return value is discarded.
            if (this.IsVisible() && (parameterDef != null))
            {
                ElementPropertyMethod peam = parameterDef.PropertyList.GetItemByName("PreEditAction") as ElementPropertyMethod;
                if (peam != null)
                {
                    ElementPropertyMethod dummyVar = new ElementPropertyMethod();

                    dummyVar.Function = peam.Function;
                    dummyVar.GetValue(context, devData, dictionary, "", blockNo, paramList);
                }
            }
        }

        /// <summary>
        /// Dispatches on the property's exact runtime type. A method is evaluated and returns
        /// defaultReturn if it yields null, a reference is evaluated with block 0, a constant is
        /// evaluated without context, and an absent property returns defaultReturn. Any other type
        /// returns null.
        /// </summary>
        public object resolveFunction(ElementProperty attr, object defaultReturn)
        {
            if (attr == null)
                return (defaultReturn);

            if (attr.GetType() == typeof(ElementPropertyMethod))
            {
                ElementPropertyMethod eam = (ElementPropertyMethod)attr;

                object returnValue = eam.GetValue(context, devData, dictionary, "", blockNo, paramList);

                if (returnValue == null)
                    return (defaultReturn);

                return (returnValue);
            }
            else
                if (attr.GetType() == typeof(ElementPropertyReference))
                return (attr.GetValue(context, devData, dictionary, "", 0, paramList));
            else
                if (attr.GetType() == typeof(ElementPropertyConst))
                return (attr.GetValue(null, null, null, "", 0, null));

            return (null);
        }
        public void OnValueChanged(sgTextBox edfControl)
        {
            DtmMethodsBase dtmMethodsBase = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument dtmMethodArgument = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);

            // Marks the change as coming from a user edit.
            dtmMethodArgument.Cause = DtmMethodArgument.MethodCause.postEdit;

            // The format check result is passed as legalValue; the value is written even when it
            // is invalid.
            bool legalValue = edfControl.ValidateInputFormat();

            ElementPropertyConst scalingFactor = parameterDef.PropertyList.GetItemByName("ScalingFactor") as ElementPropertyConst;
            if (scalingFactor != null)
            {
                // The displayed value is divided by the scaling factor before it is stored.
                // Example: with factor 10, input "25" writes 2.5.
                double factor = DtmMethodsBase.DoubleParse(scalingFactor.ConstValue);
                double corValue = DtmMethodsBase.DoubleParse(edfControl.CurrentValue) / factor;
                dtmMethodsBase.ChangeVariable(parameter, blockType.ToString(), blockNo, corValue.ToString(), dtmMethodArgument, paramList, legalValue);
            }
            else
            {
                dtmMethodsBase.ChangeVariable(parameter, blockType.ToString(), blockNo, edfControl.CurrentValue, dtmMethodArgument, paramList, legalValue);
            }
        }

        public void OnValueChanged(sgCheckbox edfControl)
        {
            DtmMethodsBase dtmMethodsBase = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument dtmMethodArgument = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
            dtmMethodArgument.Cause = DtmMethodArgument.MethodCause.postEdit;

            // Checkbox values are always passed as legal.
            dtmMethodsBase.ChangeVariable(parameter, blockType.ToString(), blockNo, edfControl.CurrentValue.ToString(), dtmMethodArgument, paramList, true);
        }

        public void OnValueIdChanged(sgDropdownList edfControl)
        {
            DtmMethodsBase dtmMethodsBase = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument dtmMethodArgument = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
            dtmMethodArgument.Cause = DtmMethodArgument.MethodCause.postEdit;

            // Passes the selected id as text, using the ChangeVariable overload without a legality
            // flag.
            dtmMethodsBase.ChangeVariable(parameter, blockType.ToString(), blockNo, edfControl.CurrentValueId.ToString(), dtmMethodArgument, paramList);
        }

        public void UpdateStatus(sgBaseControl editField)
        {
            InstanceVariable newVar = devData.GetVariable(parameter, blockType.ToString(), blockNo);
            RangeChecker range = null;

            // Only modified variables are assessed; an unmodified variable leaves the control's
            // state and tooltip unchanged.
            if (newVar.Modified != 0)
            {
                // Priority order: an input format error first, then the variable's invalidModified
                // status with range text, otherwise normal.
                if (editField.ValidateInputFormat() == false)
                {
                    editField.State = State.InvalidModified;
                    sgTextBox edfTmp = editField as sgTextBox;

                    editField.ToolTipStatus = dictionary.Text("dev2_sId_29");

                    // Integer input longer than FormatInfo gets a length-specific message.
                    // Example: FormatInfo 4 and "12345" (length 5) shows that message with "4"
                    // inserted.
                    if ((edfTmp != null) && (edfTmp.Format == Format.Integer) && (edfTmp.CurrentValue.Length > edfTmp.FormatInfo))
                        editField.ToolTipStatus = dictionary.Text("dev1_sId_120411_155603", edfTmp.FormatInfo.ToString());
                }
                else if (devData.GetVariable(parameter, blockType.ToString(), blockNo).Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
                {
                    editField.State = State.InvalidModified;

                    range = new RangeChecker(context, dictionary, devData, paramList);

                    editField.ToolTipStatus = range.GetRangeValueText(parameterDef, blockNo);
                }
                else
                {
                    editField.State = State.Normal;
                    editField.ToolTipStatus = dictionary.Text("dev2_sId_30");
                }
            }
        }
    }

    /// <summary>
    /// Text box bound to one parameter through the helper; Initialize must be called before
    /// UpdateValue or OnValueChanged.
    /// </summary>
    public class sgTextBoxAssistent : sgTextBox
    {
        private AssistentControlHelper helper;

        public void Initialize(string parameter, DtmMethodArgument arg)
        {
            helper = new AssistentControlHelper(parameter, arg);

            bool visible = helper.IsVisible();
            if (visible)
                // pre edit action is only executed when the control is visible
                helper.PreEditAction();
            
            Visible = visible;

            Enabled = helper.IsEnabled();
            Format = helper.GetFormat();
            FormatInfo = helper.GetFormatInfo();
            CurrentValue = helper.GetValue();
            CurrentUnit = helper.GetUnit();

            // Runs after CurrentValue and FormatInfo are set, because the length check in
            // UpdateStatus reads both.
            helper.UpdateStatus(this);
            
            // Layout is recalculated only on initialization, not in UpdateValue.
            RecalcLayout();
        }

        /// <summary>
        /// Refreshes the same properties as Initialize, but without the pre-edit action or a layout
        /// pass.
        /// </summary>
        public void UpdateValue()
        {
            bool visible = helper.IsVisible();

            Visible = visible;

            Enabled = helper.IsEnabled();
            Format = helper.GetFormat();
            FormatInfo = helper.GetFormatInfo();
            CurrentValue = helper.GetValue();
            CurrentUnit = helper.GetUnit();

            helper.UpdateStatus(this);
        }

        public void OnValueChanged()
        {
            // Writes the edit first so UpdateStatus sees the variable's new modified state and
            // status.
            helper.OnValueChanged(this);
            helper.UpdateStatus(this);
        }

    }

    /// <summary>
    /// Dropdown bound to one parameter; its items come from the parameter's ListFunction.
    /// </summary>
    public class sgDropdownListAssistent : sgDropdownList
    {
        private AssistentControlHelper helper = null;

        public void Initialize(string parameter, DtmMethodArgument arg)
        {
            helper = new AssistentControlHelper(parameter, arg);

            bool visible = helper.IsVisible();

            if (visible)
                // pre edit action is only executed when the control is visible
                helper.PreEditAction();

            Visible = visible;

            // The current id is read before populating, so a disabled current item is kept in the
            // list.
            int selectedId = helper.GetValueId();
            helper.PopulateListItems(this, selectedId);

            helper.UpdateStatus(this);

            // Items are looked up by the id's string key; a found item also gates Enabled.
            // Example: a disabled current item that was kept in the list makes the whole control
            // disabled.
            SelctionListItem item = helper.List != null ? helper.List.Items[CurrentValueId.ToString()] : null;

            if (item != null)
                Enabled = helper.IsEnabled() && item.Enabled;
            else
                Enabled = helper.IsEnabled();

            RecalcLayout();
        }

        public void UpdateValue()
        {
            bool visible = helper.IsVisible();

            Visible = visible;

            Enabled = helper.IsEnabled();

            int selectedId = helper.GetValueId();
            helper.PopulateListItems(this, selectedId);

            helper.UpdateStatus(this);

            // Overrides the Enabled value set above, applying the current item's enabled flag once
            // the list is rebuilt.
            SelctionListItem item = helper.List != null ? helper.List.Items[CurrentValueId.ToString()] : null;

            if (item != null)
                Enabled = helper.IsEnabled() && item.Enabled;
            else
                Enabled = helper.IsEnabled();
        }

        public void OnValueChanged()
        {
            // Writes the selected id first, then re-evaluates status from the updated variable.
            helper.OnValueIdChanged(this);
            helper.UpdateStatus(this);
        }
    }
}
