using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Assistant;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.JaldetoSpecificFunctions;
using ZALVAREN.EddDtmSuite.Runtime.P3BusLibrary;
using ZALVAREN.EddDtmSuite.Runtime.VvoP3;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Pictures;
using ZALVAREN.EddDtmSuite.Runtime.SetupAssistant;
using System.Xml;
using C1.Win.C1FlexGrid;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    public class ImportControlUserOptions : AssistentPageBase
    {
        /// <summary>
        /// Column indexes shared by both ShowTable methods and grid_AfterEdit: the check cell, the
        /// parameter label, the device value (ActualValue) in colValA and the stored value
        /// (ImportValue) in colValI.
        /// </summary>
        const int colCheck = 0;
        const int colName = 1;
        const int colValA = 2;
        const int colValI = 3;

        /// <summary>
        /// Selects which ShowTable layout applies and which variables ValidatePage collects;
        /// grid_AfterEdit returns at once unless this is UserSelection.
        /// </summary>
        private DtmMethodsBase.ImportMode importMode;
        /// <summary>
        /// Holds ImportParameterGroup objects in the order a list builder returned them; the grid
        /// rows, the restyling loop in grid_AfterEdit and ValidatePage all walk this list in that
        /// order.
        /// </summary>
        private ArrayList parameterGroups;
        /// <summary>
        /// Read only by grid_BeforeSelChange; while it is false, every selection change on the grid
        /// is cancelled.
        /// </summary>
        bool initialization;
        private System.Windows.Forms.PictureBox pictureArea;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label lblUserInfo;
        /// <summary>
        /// Each row's UserData points back to its ImportParameterGroup (header rows) or
        /// ImportParameter (parameter rows), and grid_AfterEdit casts these objects back by row.
        /// </summary>
        private C1.Win.C1FlexGrid.C1FlexGrid grid;
        /// <summary>
        /// Disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// A selectable group of parameters shown as one header row. It is built either from a page
        /// definition (all importable, visible elements of the page) or empty with a dictionary
        /// label and filled by the caller.
        /// </summary>
        class ImportParameterGroup
        {
            /// <summary>
            /// Name of the page the group was built from; the label-based constructor sets it to an
            /// empty string instead.
            /// </summary>
            public string PageName;
            /// <summary>
            /// Text of the group's header row; it comes from the dictionary and stays null when the
            /// page is not found.
            /// </summary>
            public string Label;
            /// <summary>
            /// Copied from the header checkbox by grid_AfterEdit, or set to true when another group
            /// forces it; ValidatePage reads parameters only from groups where this is true.
            /// </summary>
            public bool Checked;
            /// <summary>
            /// ImportParameter objects in the order their grid rows are added; rows flagged IsLabor
            /// are kept here but get no grid row.
            /// </summary>
            public ArrayList ParameterList;
            /// <summary>
            /// Kept so that AddPage and TestApplicationVisible can look up parameters and evaluate
            /// properties after construction.
            /// </summary>
            private DtmMethodArgument arg;
            /// <summary>
            /// Groups in this list are checked and locked whenever this group is checked in the
            /// grid.
            /// </summary>
            public ArrayList ForceCheckGroups;
            /// <summary>
            /// Grid row of this group's header, set by the ShowTable methods; grid_AfterEdit uses
            /// it to tick and lock a forced group's header.
            /// </summary>
            public int Index;
            /// <summary>
            /// Set by the list builders; for example it is false for the tag and address groups on
            /// FF, and false for the special parameter group when the stored data has
            /// ApplicationLocked set.
            /// </summary>
            public bool Enabled;
            /// <summary>
            /// Stored data that each ImportParameter built by this group compares against the
            /// device's current variables.
            /// </summary>
            private InstanceVariables importData;
            /// <summary>
            /// Grid rows of the first and last parameter; 0 means no rows were added.
            /// </summary>
            public int FromRow, ToRow;
            /// <summary>
            /// Page-based group that is enabled; the page's elements are loaded at once.
            /// </summary>
            public ImportParameterGroup (string page, Pages pageList, DtmMethodArgument arg, InstanceVariables importData)
            {
                importParameterGroup (page, pageList, arg, true, importData);
            }
            public ImportParameterGroup (string page, Pages pageList, DtmMethodArgument arg, bool enabled, InstanceVariables importData)
            {
                importParameterGroup (page, pageList, arg, enabled, importData);
            }
            /// <summary>
            /// Label-based group that is enabled and starts with an empty ParameterList for the
            /// caller to fill.
            /// </summary>
            public ImportParameterGroup (string labelId, DtmMethodArgument arg, InstanceVariables importData)
            {
                importParameterGroup (labelId, arg, true, importData);
            }
            public ImportParameterGroup (string labelId, DtmMethodArgument arg, bool enabled, InstanceVariables importData)
            {
                importParameterGroup (labelId, arg, enabled, importData);
            }
            /// <summary>
            /// When the page is not found, Label stays null and the list stays empty;
            /// ForceCheckGroups is always created, since AfterEdit reads ForceCheckGroups.Count
            /// on a checked header row.
            /// </summary>
            private void importParameterGroup (string page, Pages pageList, DtmMethodArgument arg, bool enabled, InstanceVariables importData)
            {
                Enabled = enabled;
                this.arg = arg;
                this.importData = importData;
                this.PageName = page;
                this.Checked = false;
                this.ParameterList = new ArrayList ();
                this.ForceCheckGroups = new ArrayList ();

                Page findPage;
                findPage = pageList.getPageByName (page);
                if (findPage != null)
                {
                    // The header text is the dictionary entry for the page's HeaderId, so the
                    // group reads like the page it mirrors.
                    Label = arg.Dictionary.Text (findPage.HeaderId);

                    // AddPage looks the page up again by name and appends its importable, visible
                    // parameters.
                    AddPage (page, pageList);

                    this.ForceCheckGroups = new ArrayList ();
                }
            }
            private void importParameterGroup (string labelId, DtmMethodArgument arg, bool enabled, InstanceVariables importData)
            {
                Enabled = enabled;
                this.arg = arg;
                this.importData = importData;
                // A label-based group has no page, so PageName stays empty.
                PageName = "";
                // labelId is a dictionary key, for example "3911" for the linearisation group.
                Label = arg.Dictionary.Text (labelId);
                Checked = false;
                ParameterList = new ArrayList();

                ForceCheckGroups = new ArrayList();
            }
            /// <summary>
            /// Appends the elements of another page; pages that do not exist are skipped, so a
            /// group may stay empty.
            /// </summary>
            public void AddPage(string page, Pages pageList)
            {
                Page findPage;
                
                // A page missing from the definition adds nothing; the group keeps whatever it
                // already holds.
                findPage = pageList.getPageByName (page);

                if (findPage != null)
                {

                    foreach (PageElement pageElement in findPage.PageElements)
                    {
                        // The page element's ID doubles as the parameter name in
                        // arg.ParameterList.
                        string parameterID = pageElement.ID;
                        Parameter para;
                        bool visibel;
                        para = arg.ParameterList.Items.GetItemByName (parameterID);
                        // Parameters marked NotImportable are never listed.
                        if ((para != null) && (para.ImportOption != Parameter.ImportableStates.NotImportable))
                        {
                            // Both the page element and the parameter must resolve Visible to
                            // true; a missing property counts as visible.
                            visibel = (bool)ResolveFunction(pageElement.PropertyList.GetItemByName("Visible"), importData, true, arg);
                            visibel = visibel && (bool)ResolveFunction(para.PropertyList.GetItemByName("Visible"), importData, true, arg);                             
                            // On the Application page hidden parameters are still listed when
                            // MediumType differs between device and stored data, so the user sees
                            // the whole setup that a medium change brings along.
                            if (visibel || TestApplicationVisible(page, parameterID))
                            {
                                ImportParameter iPara;
                                int pos;
                                // Builds the row object, which reads the label and both formatted
                                // values with units at once.
                                iPara = new ImportParameter(para.Name, arg, importData);
                                pos = ParameterList.Add(iPara);
                                // The value and unit strings are compared as formatted text, so
                                // differing formatting counts as a difference.
                                iPara.IsDifferent = iPara.ImportValue != iPara.ActualValue;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Returns true only for the page named "Application" when the formatted stored and
            /// device MediumType differ; every other page returns false.
            /// </summary>
            private bool TestApplicationVisible(string page, string id)
            {
                bool returnValue = false;

                if (page == "Application")
                {
                    // A temporary ImportParameter supplies both formatted MediumType values. If
                    // MediumType is unknown, both values stay null, compare equal, and the result
                    // is false. The object is built again for each hidden parameter of the page.
                    ImportParameter s1 = new ImportParameter("MediumType", arg, importData);
                    if (s1.ImportValue != s1.ActualValue)
                        returnValue = true;
                    else
                        returnValue = false;
                }

                return returnValue;
            }
            /// <summary>
            /// Evaluates a page property: method results fall back to defaultReturn when null,
            /// references are read from the current device variables, constants are read without
            /// context, and any other property type yields null, which the bool casts above would
            /// not accept.
            /// </summary>
            internal static object ResolveFunction(ElementProperty attr, InstanceVariables DevData, object defaultReturn, DtmMethodArgument arg)
            {
                // A property that the element does not define yields defaultReturn; AddPage passes
                // true, so a missing Visible property counts as visible.
                if (attr == null) return defaultReturn;
                // The type test uses GetType(), so only these exact classes match; a subclass of
                // any of them falls through to the final null.
                if (attr.GetType() == typeof(ElementPropertyMethod))
                {
                    ElementPropertyMethod func = (ElementPropertyMethod)attr;
                    // The method is evaluated with the device-side arg.Variables; a null result is
                    // replaced by defaultReturn.
                    object returnObj = func.GetValue(arg.Context, arg.Variables, arg.Dictionary, "", 0, arg.ParameterList);
                    if (returnObj == null) return defaultReturn;
                    return returnObj;
                }
                if (attr.GetType() == typeof(ElementPropertyReference))
                    return attr.GetValue(arg.Context, arg.Variables, arg.Dictionary, "", 0 ,arg.ParameterList);
                if (attr.GetType() == typeof(ElementPropertyConst))
                    return attr.GetValue(null, null, null, "", 0, null);
                return null;
            }
        }

        /// <summary>
        /// One row of the comparison. Name holds every variable name to import for this row; the
        /// first entry is the parameter itself.
        /// </summary>
        class ImportParameter
        {
            /// <summary>
            /// ValidatePage imports every entry of this array. The P2 mapping check in the Puls
            /// builder looks only at Name[0], so names added by AddName follow the first one.
            /// </summary>
            public string[] Name;
            /// <summary>
            /// Row text shown in colName; it is null when the parameter is not in the device
            /// description.
            /// </summary>
            public string Label;
            /// <summary>
            /// Formatted device value plus a space and the unit, or "---" when the device has no
            /// such variable.
            /// </summary>
            public string ActualValue;
            /// <summary>
            /// Formatted stored value plus a space and the unit, or "---" when the stored data
            /// lacks the variable or, for P2 data, has no mapping.
            /// </summary>
            public string ImportValue;
            /// <summary>
            /// Rows that are not available get the "disabled" style and are skipped by ValidatePage
            /// in user selection mode.
            /// </summary>
            public bool Available;
            /// <summary>
            /// Starts as a string comparison of the two formatted values; the linearisation code
            /// may also force it to true after comparing tables.
            /// </summary>
            public bool IsDifferent;
            /// <summary>
            /// Holds the status of whichever side was read last. The stored side is read second, so
            /// its status wins whenever the stored variable exists; otherwise the device status
            /// stays.
            /// </summary>
            public bool IsValidModified;
            /// <summary>
            /// Set only by the Puls builder for parameters of class "L"; both ShowTable methods
            /// skip such rows, but ValidatePage still imports them with their group.
            /// </summary>
            public bool IsLabor;
            /// <summary>
            /// Builds a row from given texts with an empty Name array, so ValidatePage adds no
            /// variable for it even when its group is checked.
            /// </summary>
            public ImportParameter (string label, DtmMethodArgument arg, string actualData, string importData)
            { 
                Name = new string[0];
                Available = true;
                Label = label;
                ActualValue = actualData;
                ImportValue = importData;
            }
            /// <summary>
            /// Reads label, device value and stored value with units. If the parameter is unknown
            /// the constructor returns early and leaves Available false and both values null.
            /// </summary>
            public ImportParameter (string name, DtmMethodArgument arg, InstanceVariables importData)
            {
                // Name is set before the lookup below, so an unknown parameter still carries its
                // name.
                Name = new string[] { name };
                Parameter para;
                string labelId;
                InstanceVariable v;
                string unit;

                para = arg.ParameterList.Items.GetItemByName (name);
                if (para == null) return;
                Available = true;
                // An empty LabelId falls back to the Label property, whose default is the
                // parameter name itself; a parameter with neither property is shown under its
                // name.
                labelId = (string)para.GetPropertyValue ("LabelId", arg.Context, importData, arg.Dictionary, "", 0, "");
                if (labelId != "")
                    this.Label = arg.Dictionary.Text (labelId);
                else
                    this.Label = (string)para.GetPropertyValue ("Label", arg.Context, importData, arg.Dictionary, "", 0, name);
                // Device side first; the stored side follows with the same steps.
                v = arg.Variables.GetVariable (name);
                // A variable missing on either side shows "---" and marks the row unavailable, so
                // it is never imported.
                if (v == null)
                {
                    ActualValue = "---";
                    Available = false;
                }
                else
                {
                    // Formatted in the device context so that enumerations and number formats
                    // match what the device pages show.
                    ActualValue = DocumentationUtil.FormattedVariableValue(v, arg.Context, arg.Variables, para, arg.Dictionary, 0, "");
                    IsValidModified = v.Status == InstanceVariables.InstanceDataStatusTypes.validModified;
                }

                // The unit code is resolved against the device variables, with -1 when the
                // property is missing. When UnitString gives an empty text, the free-text Unit
                // property is used instead.
                unit = DtmMethodsBase.UnitString((int)para.GetPropertyValue("UnitCode", arg.Context, arg.Variables, arg.Dictionary, "", 0, -1), arg.Context.TypeData.UnitTableSelection, arg.Context.DeviceTypeId);
                if (unit == "")
                    unit = (string)para.GetPropertyValue ("Unit", arg.Context, arg.Variables, arg.Dictionary, "", 0, "");
                // The unit is appended even when it is empty, so values carry a trailing space;
                // both sides are built the same way, so the comparison stays fair.
                ActualValue += (" " + unit);
                // Stored side, read from the import data rather than the device.
                v = importData.GetVariable (name);
                if (v == null)
                {
                    ImportValue = "---";
                    Available = false;
                }
                else
                {
                    // Formatted in the stored-data context, so dependent properties use the stored
                    // values.
                    ImportValue = DocumentationUtil.FormattedVariableValue(v, arg.Context, importData, para, arg.Dictionary, 0, "");
                    // The stored side decides availability when the device value exists; if the
                    // device value is missing but the stored value exists, Available is set back
                    // to true.
                    Available = true;
                    IsValidModified = v.Status == InstanceVariables.InstanceDataStatusTypes.validModified;
                }

                // The unit code is resolved against the stored data, so a unit that differs from
                // the device's changes the text and therefore IsDifferent.
                unit = DtmMethodsBase.UnitString((int)para.GetPropertyValue("UnitCode", arg.Context, importData, arg.Dictionary, "", 0, -1), arg.Context.TypeData.UnitTableSelection, arg.Context.DeviceTypeId);
                if (unit == "")
                    unit = (string)para.GetPropertyValue ("Unit", arg.Context, importData, arg.Dictionary, "", 0, "");
                ImportValue += (" " + unit);
                // Example: an equal number with a different unit text, or an equal unit with a
                // different number, gives different strings and marks the row as different.
                IsDifferent = ImportValue != ActualValue;
            }
            /// <summary>
            /// Grows Name by one; for example {"LinearisationTypeSel"} becomes
            /// {"LinearisationTypeSel", "LinTabX"}.
            /// </summary>
            public void AddName (string name)
            {
                string[] newName = new string [Name.Length + 1];
                Name.CopyTo (newName, 0);
                newName[newName.Length - 1] = name;
                Name = newName;
            }
        }
        /// <summary>
        /// Builds the controls, grid and event hookups defined in InitializeComponent.
        /// </summary>
        public ImportControlUserOptions ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// Designer components are released only when disposing is true; the base class then
        /// disposes the panels and the page.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }

        #region Vom Komponenten-Designer generierter Code
        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.labelInfo = new System.Windows.Forms.Label();
            this.lblUserInfo = new System.Windows.Forms.Label();
            this.grid = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.labelInfo);
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Name = "panelPicture";
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.grid);
            this.panelEdit.Controls.Add(this.lblUserInfo);
            this.panelEdit.Name = "panelEdit";
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // pictureArea
            // 
            this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureArea.Location = new System.Drawing.Point(0, 0);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(592, 200);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 3;
            this.pictureArea.TabStop = false;
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(12, 12);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(348, 36);
            this.labelInfo.TabIndex = 4;
            this.labelInfo.Text = "Mit \"Fertigstellen\" werden alle im DTM geänderten Daten ins Gerät übernommen.";
            this.labelInfo.Visible = false;
            // 
            // lblUserInfo
            // 
            this.lblUserInfo.Location = new System.Drawing.Point(12, 6);
            this.lblUserInfo.Name = "lblUserInfo";
            this.lblUserInfo.Size = new System.Drawing.Size(642, 36);
            this.lblUserInfo.TabIndex = 2;
            this.lblUserInfo.Text = "label1";
            // 
            // grid
            // 
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.grid.ColumnInfo = "3,1,0,0,0,85,Columns:0{Width:106;}\t1{Width:233;}\t";
            this.grid.Location = new System.Drawing.Point(12, 48);
            this.grid.Name = "grid";
            this.grid.Rows.Count = 2;
            this.grid.Rows.DefaultSize = 17;
            this.grid.Size = new System.Drawing.Size(570, 96);
            this.grid.TabIndex = 4;
            this.grid.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.grid_AfterEdit);
            this.grid.BeforeSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.grid_BeforeSelChange);
            // 
            // ImportControlUserOptions
            // 
            this.Name = "ImportControlUserOptions";
            this.Load += new System.EventHandler(this.ImportControlUserOptions_Load);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Stores the chosen variable names in the navigator's ImportOptions and then runs the
        /// import through the functions class of the device's namespace. Returning false keeps the
        /// wizard on this page.
        /// </summary>
        public override bool ValidatePage()
        {
            // In user selection mode only available parameters of checked groups are imported; a
            // parameter with several names (linearisation table, false echo curve) adds all of
            // them.
            if (importMode == DtmMethodsBase.ImportMode.UserSelection)
            {
                (navigator as ImportAssiNavigator).ImportOptions.ImportModeSelection = importMode;
                // Names are gathered in group order, then parameter order, then Name order; a
                // parameter listed in two checked groups is added twice.
                ArrayList selectedVariables = new ArrayList();
                // Reads only the Checked flags and row objects, so it does not depend on the
                // grid's current cell contents.
                foreach (ImportParameterGroup item in parameterGroups)
                {
                    if (item.Checked)
                    {
                        foreach (ImportParameter para in item.ParameterList)
                        {
                            // Unavailable rows are skipped as a whole, including any extra names
                            // such as LinTabX.
                            if (para.Available)
                                for (int i = 0; i < para.Name.Length; i++)
                                    selectedVariables.Add(para.Name[i]);
                        }
                    }
                }
                // An empty selection would import nothing, so the user is told and the page stays
                // open.
                if (selectedVariables.Count == 0)
                {
                    // Shows a dictionary message through the FDT context and keeps the wizard on
                    // this page.
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("Jonas_sId_528"));
                    return false;
                }
                (navigator as ImportAssiNavigator).ImportOptions.ImportVariables = selectedVariables;
            }
            else
            {
                // In conflict solving mode the groups are ignored: every importable parameter
                // whose stored value has status ModifiedValid is imported, whatever is shown or
                // checked.
                if (importMode == DtmMethodsBase.ImportMode.ConflictSolving)
                {
                    (navigator as ImportAssiNavigator).ImportOptions.ImportModeSelection = importMode;
                    ArrayList selectedVariables = new ArrayList();
                    // Walks every parameter of the device description, not only those shown in
                    // groups.
                    foreach (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter item in this.arg.ParameterList.Items)
                    {
                        if (item.ImportOption == DeviceDescription.Parameter.ImportableStates.NotImportable)
                            continue;
                        // A parameter absent from the stored data is skipped.
                        ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable v = (navigator as ImportAssiNavigator).ImportData.GetVariable(item.Name);
                        if ((v != null) && (v.Status == InstanceVariables.InstanceDataStatusTypes.validModified))
                            selectedVariables.Add(item.Name);
                    }
                    // An empty result shows a dictionary message and keeps the page open.
                    if (selectedVariables.Count == 0)
                    {
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("pieter_sId_843"));
                        return false;
                    }
                    (navigator as ImportAssiNavigator).ImportOptions.ImportVariables = selectedVariables;
                }
            }
            // For any other import mode ImportVariables is left as it is and the import still
            // runs.
            DtmMethodsBase functionsClass = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            // The functions class is resolved from the context's FunctionNameSpace, and it
            // receives the stored data, the argument and the options just filled in on the
            // navigator; returning true lets the wizard move on.
            functionsClass.ImportData((navigator as ImportAssiNavigator).ImportData, arg, (navigator as ImportAssiNavigator).ImportOptions);
            return true;
        }

        /// <summary>
        /// Builds the read-only grid for conflict solving mode. The check column is hidden by width
        /// 0 and only shows which rows will be taken over.
        /// </summary>
        private void ShowTableDataChangedMode()
        {
            // No cell can be changed in this layout, so the check column only reports the rows
            // that ValidatePage will take over.
            grid.AllowEditing = false;
            (grid.Cols[colCheck] ).Width = 0;

            // Row 0 is the header; each group adds one header row followed by one row per
            // parameter, so rows are appended by growing Rows.Count.
            int row = 1;
            // Each group adds its header row even when none of its parameters gets a row, so empty
            // groups show as a bare header.
            foreach (ImportParameterGroup group in parameterGroups)
            {
                string label = group.Label;
                grid.Rows.Count++;
                row = grid.Rows.Count - 1;
                // The header style spans every column, including the hidden check column.
                CellRange r = grid.GetCellRange(row, 0, row, grid.Cols.Count - 1);
                r.Style = grid.Styles["gr"];
                grid.Rows[row][colName] = label;
                grid.Rows[row].UserData = group;
                // Header row index, used by grid_AfterEdit when a forced group needs ticking.
                group.Index = row;
                foreach (ImportParameter p in group.ParameterList)
                {
                    // Parameters marked IsLabor are imported with their group but never get a grid
                    // row.
                    if (p.IsLabor)
                        continue;
                    // Rows are appended one at a time by increasing Rows.Count, and the new last
                    // row is filled.
                    grid.Rows.Count++;
                    row = grid.Rows.Count - 1;
                    grid.Rows[row][colName] = p.Label;
                    grid.Rows[row][colValA] = p.ActualValue;
                    grid.Rows[row][colValI] = p.ImportValue;
                    grid.Rows[row].UserData = p;
                    // Each parameter row gets a bool-styled check cell that starts unticked.
                    r = grid.GetCellRange(row, colCheck, row, colCheck);
                    r.Style = grid.Styles["boolWhite"];
                    grid.Rows[row][colCheck] = false;
                    // FromRow starts at 0, so the first parameter row sets it and ToRow follows
                    // the last one; ValidatePage and AfterEdit rely on this range.
                    if (group.FromRow == 0) group.FromRow = row;
                    group.ToRow = row;
                    // Available rows that are not validModified keep the default style and an
                    // unticked box.
                    if (p.Available)
                    {
                        // Only ModifiedValid stored values are highlighted and ticked, matching
                        // the set that ValidatePage imports in this mode.
                        if (p.IsValidModified)
                        {
                            r = grid.GetCellRange(row, colName, row, colValI);
                            r.Style = grid.Styles["sel"];
                            grid.Rows[row][colCheck] = true;
                        }
                    }
                    else
                    {
                        r = grid.GetCellRange(row, colName, row, colValI);
                        r.Style = grid.Styles["disabled"];
                    }
                }


            }
        }

        /// <summary>
        /// Builds the grid for user selection mode: group header rows carry an editable bool
        /// checkbox, parameter rows are locked and have an empty check cell.
        /// </summary>
        private void ShowTableUserSelectionMode()
        {
            // The header row and all parameter rows are appended below row 0, which is the grid's
            // column header.
            int row = 1;
            foreach (ImportParameterGroup group in parameterGroups)
            {
                string label = group.Label;
                grid.Rows.Count++;
                row = grid.Rows.Count - 1;
                // Only the header's check cell is a bool cell, so it is the only checkbox the user
                // can tick.
                CellRange r = grid.GetCellRange(row, colCheck, row, colCheck);
                r.Style = grid.Styles["bool"];
                // The group style runs from the label column to the last column, leaving the
                // checkbox cell styled as bool.
                r = grid.GetCellRange(row, colName, row, grid.Cols.Count - 1);
                r.Style = grid.Styles["gr"];
                // Every group starts unchecked; Checked on the group object was set false by its
                // constructor and only AfterEdit changes it.
                grid.Rows[row][colCheck] = false;
                grid.Rows[row][colName] = label;
                grid.Rows[row].UserData = group;
                group.Index = row;
                foreach (ImportParameter p in group.ParameterList)
                {
                    if (p.IsLabor)
                        continue;
                    grid.Rows.Count++;
                    row = grid.Rows.Count - 1;
                    // Parameter rows cannot be edited, so AfterEdit is reached through header
                    // checkboxes.
                    grid.Rows[row].AllowEditing = false;
                    // The check cell holds an empty string rather than a bool, so parameter rows
                    // show no checkbox.
                    grid.Rows[row][colCheck] = "";
                    grid.Rows[row][colName] = p.Label;
                    grid.Rows[row][colValA] = p.ActualValue;
                    grid.Rows[row][colValI] = p.ImportValue;
                    grid.Rows[row].UserData = p;
                    // Same row range bookkeeping as in conflict solving mode; grid_AfterEdit
                    // restyles exactly FromRow through ToRow.
                    if (group.FromRow == 0) group.FromRow = row;
                    group.ToRow = row;
                    // Available rows with equal values get no style here; grid_AfterEdit later
                    // gives them "unsel" or "sel".
                    if (p.Available)
                    {
                        // Different values are marked only when both sides exist; missing values
                        // get the disabled style instead.
                        if (p.IsDifferent)
                        {
                            r = grid.GetCellRange(row, colName, row, colValI);
                            r.Style = grid.Styles["unsel+diff"];
                        }
                    }
                    else
                    {
                        r = grid.GetCellRange(row, colName, row, colValI);
                        r.Style = grid.Styles["disabled"];
                    }
                }
            }
        }

        /// <summary>
        /// The four list builders create the groups for each device family. The bus type picks the
        /// platform: FF, PB or, by default, HART.
        /// </summary>
        public ArrayList ImportParameterGroupListFlex(DtmMethodArgument arg)
        {
            // The functions object is found by the context's namespace and cast with as; it is
            // used here for the stored unit correction.
            P3Functions o = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as P3Functions;
            // The device type ID of the connected device decides the bus type, and through it
            // which groups are offered.
            DtmLibrary.ZalvarenSubDeviceId typ = new DtmLibrary.ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            string plattform = "HART";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.FfAi) plattform = "FF";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.Profibus) plattform = "PB";
            // Every ImportParameter built below compares against this stored data set.
            InstanceVariables importData = (navigator as ImportAssiNavigator).ImportData;
            bool applicationLocked = false;
            // Stored units are adjusted to the device's current unit before the values are
            // formatted, so the comparison uses the same unit.
            o.ImportDeviceUnitCorrection(importData, arg, "DeviceUnit", arg.Variables.GetVariable("DeviceUnit").ValueStr);
            // The stored SubDeviceType is parsed into a device ID here; unlike the Puls builder,
            // this method does not check its platform.
            DtmLibrary.ZalvarenSubDeviceId importDeviceTyp = new DtmLibrary.ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);
            // A stored ApplicationLocked value other than 0 disables the special parameter group
            // below.
            if ((importData.GetVariable("ApplicationLocked") != null) && (importData.GetVariable("ApplicationLocked").ValueInt != 0))
                applicationLocked = true;
            ArrayList paraList = new ArrayList();
            // All page-based groups look their page names up in this definition; a name it lacks
            // gives a group with no rows.
            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Pages pages = DtmMethodsBase.LoadPagesDefinition(arg.Context);

            paraList = new ArrayList();
            // Tag group from a dictionary label; it is disabled on FF.
            ImportParameterGroup pg = new ImportParameterGroup("jonas_sId_235", arg, plattform != "FF", importData);
            pg.ParameterList.Add(new ImportParameter("DeviceTag", arg, importData));
            paraList.Add(pg);


            // The address group is added only for HART, or for PB when the address is writable
            // (value 2); otherwise it is dropped.
            pg = new ImportParameterGroup("2236", arg, plattform != "FF", importData);
            // For HART the group gets the HART address; for FF the group is built but never added.
            if (plattform == "HART")
            {
                pg.ParameterList.Add(new ImportParameter("HartAddress", arg, importData));
                paraList.Add(pg);
            }
            if (plattform == "PB")
            {
                // Writability is read from the device side; any value but 2 drops the PB address
                // group.
                if (arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 2)
                {
                    pg.ParameterList.Add(new ImportParameter("PA_PB_DeviceAddress_Data", arg, importData));
                    paraList.Add(pg);
                }
            }

            // The order of these Add calls is the order of the group header rows in the grid.
            paraList.Add(new ImportParameterGroup("ProbeLength", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Application", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Adjustment", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("AdjustmentInterface", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Damping", pages, arg, importData));
            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("CurrentOutput1", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Display", pages, arg, importData));
            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("Scaling", pages, arg, importData));

            // Whether a linearisation group exists depends on the stored data, not the device.
            InstanceVariable selectedLinTyp = importData.GetVariable("LinearisationTypeSel");
            ImportParameter linArization;
            if (selectedLinTyp != null)
            {
                pg = new ImportParameterGroup("3911", arg, importData);
                // The type parameter leads the group, so it holds the table names as well.
                linArization = new ImportParameter("LinearisationTypeSel", arg, importData);
                pg.ParameterList.Add(linArization);

                // For table linearisation (0x0080) the X and Y tables are imported together with
                // the type, and any table difference marks the row, since the formatted type alone
                // would not show it.
                if (selectedLinTyp.ValueInt == 0x0080)
                {
                    // These names make ValidatePage import both tables together with the type.
                    linArization.AddName("LinTabX");
                    linArization.AddName("LinTabY");
                    // The device table is passed first. A variable that is not an
                    // InstanceVariableArray becomes null through the as cast, so when both sides
                    // are missing or not arrays, the tables count as equal.
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabX") as InstanceVariableArray, importData.GetVariable("LinTabX") as InstanceVariableArray))
                        linArization.IsDifferent = true;
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabY") as InstanceVariableArray, importData.GetVariable("LinTabY") as InstanceVariableArray))
                        linArization.IsDifferent = true;

                }

                // Vessel geometry rows follow the type row in the same group.
                pg.ParameterList.Add(new ImportParameter("LinarizationCurve_SensorZeroToVesselTopDistance", arg, importData));
                pg.ParameterList.Add(new ImportParameter("LinarizationCurve_VesselHeight", arg, importData));
            }
            // StateSignals is added before the linearisation group, so the linearisation rows
            // appear after the status signal rows.
            paraList.Add(new ImportParameterGroup("StateSignals", pages, arg, importData));
            // The linearisation group is added only when the stored data has a linearisation type.
            if (selectedLinTyp != null)
                paraList.Add(pg);

            // The same variable is reused to hold the stored false echo curve.
            selectedLinTyp = importData.GetVariable("FalseEchoCurveBlob");
            ImportParameter falseEcho;
            // The false echo curve is offered only when stored data has a non-empty curve; its
            // values are blanked because the curve cannot be shown as text.
            if ((selectedLinTyp != null) && (selectedLinTyp.ValueStr != ""))
            {
                // The group is always enabled here; the Puls builder disables it for P2 data.
                pg = new ImportParameterGroup("178", arg, true, importData);
                falseEcho = new ImportParameter("FalseEchoCurveBlob", arg, importData);
                // The dictionary text "178" replaces the parameter's own label, matching the group
                // header.
                falseEcho.Label = arg.Dictionary.Text("178");
                falseEcho.ImportValue = "";
                falseEcho.ActualValue = "";
                // The suppression settings travel with the curve, so importing the row imports all
                // three variables.
                falseEcho.AddName("FalseSignalSuppression");
                falseEcho.AddName("FalseSignal");
                pg.ParameterList.Add(falseEcho);

                paraList.Add(pg);
            }

            // HART variables group with an explicit enabled flag.
            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("HartVariables", pages, arg, true, importData));
            if (plattform == "PB")
            {
                // Each PB function block group gathers five pages; AddPage skips pages missing
                // from the definition, so a block may end up with fewer rows.
                pg = new ImportParameterGroup("pieter_sId_311", arg, true, importData);
                pg.AddPage("FB1", pages);
                pg.AddPage("ScalingPaFb1", pages);
                pg.AddPage("DampingPaFb1", pages);
                pg.AddPage("AlarmPaFb1", pages);
                pg.AddPage("OutputPaFb1", pages);
                paraList.Add(pg);

                pg = new ImportParameterGroup("pieter_sId_312", arg, true, importData);
                pg.AddPage("FB2", pages);
                pg.AddPage("ScalingPaFb2", pages);
                pg.AddPage("DampingPaFb2", pages);
                pg.AddPage("AlarmPaFb2", pages);
                pg.AddPage("OutputPaFb2", pages);
                paraList.Add(pg);

                pg = new ImportParameterGroup("pieter_sId_313", arg, true, importData);
                pg.AddPage("FB3", pages);
                pg.AddPage("ScalingPaFb3", pages);
                pg.AddPage("DampingPaFb3", pages);
                pg.AddPage("AlarmPaFb3", pages);
                pg.AddPage("OutputPaFb3", pages);
                paraList.Add(pg);
            }

            // A locked application disables the special parameter group.
            ImportParameterGroup special = new ImportParameterGroup("Spezialparameter", pages, arg, !applicationLocked, importData);
            paraList.Add(special);


            // The returned order fixes the grid order and the order of names handed to the import.
            return paraList;
        }

        /// <summary>
        /// Same flow as the Flex builder with these differences: the unit correction uses
        /// DeviceUnits_PhysicalValueUnit, there is no PB address or PB function block group, the
        /// ProbeLength and AdjustmentInterface pages are not offered, and linearisation is keyed on
        /// LinarizationCurve_CurveType with an extra intermediate height row. The special group
        /// reads the page named "SpecialParameter".
        /// </summary>
        public ArrayList ImportParameterGroupListFmcw(DtmMethodArgument arg)
        {
            P3Functions o = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as P3Functions;
            DtmLibrary.ZalvarenSubDeviceId typ = new DtmLibrary.ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            string plattform = "HART";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.FfAi) plattform = "FF";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.Profibus) plattform = "PB";
            InstanceVariables importData = (navigator as ImportAssiNavigator).ImportData;
            bool applicationLocked = false;
            o.ImportDeviceUnitCorrection(importData, arg, "DeviceUnits_PhysicalValueUnit", arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueStr);
            DtmLibrary.ZalvarenSubDeviceId importDeviceTyp = new DtmLibrary.ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);
            if ((importData.GetVariable("ApplicationLocked") != null) && (importData.GetVariable("ApplicationLocked").ValueInt != 0))
                applicationLocked = true;
            ArrayList paraList = new ArrayList();
            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Pages pages = DtmMethodsBase.LoadPagesDefinition(arg.Context);

            paraList = new ArrayList();
            ImportParameterGroup pg = new ImportParameterGroup("jonas_sId_235", arg, plattform != "FF", importData);
            pg.ParameterList.Add(new ImportParameter("DeviceTag", arg, importData));
            paraList.Add(pg);


            // On PB and FF this group is built but not added to the list.
            pg = new ImportParameterGroup("2236", arg, plattform != "FF", importData);
            if (plattform == "HART")
            {
                pg.ParameterList.Add(new ImportParameter("HartAddress", arg, importData));
                paraList.Add(pg);
            }

            paraList.Add(new ImportParameterGroup("Application", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Adjustment", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Damping", pages, arg, importData));
            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("CurrentOutput1", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Display", pages, arg, importData));
            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("Scaling", pages, arg, importData));

            // The type variable is read from the stored data; when it is missing, no linearisation
            // group is added.
            InstanceVariable selectedLinTyp = importData.GetVariable("LinarizationCurve_CurveType");
            ImportParameter linArization;
            if (selectedLinTyp != null)
            {
                pg = new ImportParameterGroup("3911", arg, importData);
                linArization = new ImportParameter("LinarizationCurve_CurveType", arg, importData);
                pg.ParameterList.Add(linArization);

                if (selectedLinTyp.ValueInt == 0x0080)
                {
                    linArization.AddName("LinTabX");
                    linArization.AddName("LinTabY");
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabX") as InstanceVariableArray, importData.GetVariable("LinTabX") as InstanceVariableArray))
                        linArization.IsDifferent = true;
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabY") as InstanceVariableArray, importData.GetVariable("LinTabY") as InstanceVariableArray))
                        linArization.IsDifferent = true;
                }

                pg.ParameterList.Add(new ImportParameter("LinarizationCurve_SensorZeroToVesselTopDistance", arg, importData));
                pg.ParameterList.Add(new ImportParameter("LinarizationCurve_VesselHeight", arg, importData));
                // An extra geometry row that the Flex builder does not include.
                pg.ParameterList.Add(new ImportParameter("LinarizationCurve_IntermediateHeight", arg, importData));
            }
            paraList.Add(new ImportParameterGroup("StateSignals", pages, arg, importData));
            if (selectedLinTyp != null)
                paraList.Add(pg);

            selectedLinTyp = importData.GetVariable("FalseEchoCurveBlob");
            ImportParameter falseEcho;
            if ((selectedLinTyp != null) && (selectedLinTyp.ValueStr != ""))
            {
                pg = new ImportParameterGroup("178", arg, true, importData);
                falseEcho = new ImportParameter("FalseEchoCurveBlob", arg, importData);
                falseEcho.Label = arg.Dictionary.Text("178");
                falseEcho.ImportValue = "";
                falseEcho.ActualValue = "";
                falseEcho.AddName("FalseSignalSuppression");
                falseEcho.AddName("FalseSignal");
                pg.ParameterList.Add(falseEcho);

                paraList.Add(pg);
            }

            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("HartVariables", pages, arg, true, importData));

            // The special group is enabled only when the stored data is not application-locked.
            ImportParameterGroup special = new ImportParameterGroup("SpecialParameter", pages, arg, !applicationLocked, importData);
            paraList.Add(special);


            return paraList;
        }
        /// <summary>
        /// The only builder that creates its functions object directly, that converts stored data
        /// from a P2 device, and that adds a laboratory group whose parameters are hidden in the
        /// grid.
        /// </summary>
        public ArrayList ImportParameterGroupListPuls(DtmMethodArgument arg)
        {
            // Used for the unit correction, the P2 conversion and loading the conversion XML
            // below.
            P3PulsFlexFunctions o = new P3PulsFlexFunctions();
            DtmLibrary.ZalvarenSubDeviceId typ = new DtmLibrary.ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            string plattform = "HART";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.FfAi) plattform = "FF";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.Profibus) plattform = "PB";
            InstanceVariables importData = (navigator as ImportAssiNavigator).ImportData;
            bool importFromP2 = false;
            bool applicationLocked = false;
            o.ImportDeviceUnitCorrection(importData, arg, "DeviceUnit", arg.Variables.GetVariable("DeviceUnit").ValueStr);
            // The stored SubDeviceType decides whether the data came from a P2 device.
            DtmLibrary.ZalvarenSubDeviceId importDeviceTyp = new DtmLibrary.ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);
            // Data from a P2 device is converted first and several groups are disabled, since not
            // all of it can be taken over.
            if (importDeviceTyp.Plattform == "P2")
            {
                // Because of ref the call may replace importData, so every later read, including
                // the ApplicationLocked check, uses the converted set.
                o.PlattformImportCorrections(ref importData, arg);
                importFromP2 = true;
            }
            // Read after the P2 correction, so the converted data decides the lock.
            if ((importData.GetVariable("ApplicationLocked") != null) && (importData.GetVariable("ApplicationLocked").ValueInt != 0))
                applicationLocked = true;
            ArrayList paraList = new ArrayList();
            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Pages pages = DtmMethodsBase.LoadPagesDefinition(arg.Context);

            paraList = new ArrayList();
            ImportParameterGroup pg = new ImportParameterGroup("jonas_sId_235", arg, plattform != "FF", importData);
            pg.ParameterList.Add(new ImportParameter("DeviceTag", arg, importData));
            paraList.Add(pg);


            pg = new ImportParameterGroup("2236", arg, plattform != "FF", importData);
            if (plattform == "HART")
            {
                pg.ParameterList.Add(new ImportParameter("HartAddress", arg, importData));
                paraList.Add(pg);
            }
            if (plattform == "PB")
            {
                if (arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 2)
                {
                    pg.ParameterList.Add(new ImportParameter("PA_PB_DeviceAddress_Data", arg, importData));
                    paraList.Add(pg);
                }
            }
            
            paraList.Add(new ImportParameterGroup("Application", pages, arg, importData));
            // This family offers its own page names, such as MinMaxAdjustment, CurrentOutput and
            // Skalierung, instead of the Flex ones.
            paraList.Add(new ImportParameterGroup("MinMaxAdjustment", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Damping", pages, arg, importData));
            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("CurrentOutput", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Display", pages, arg, importData));
            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("Skalierung", pages, arg, importData));

            InstanceVariable selectedLinTyp = importData.GetVariable("LinearisationTypeSel");
            ImportParameter linArization;
            // In this family the linearisation group holds only the type row and no geometry rows.
            if (selectedLinTyp != null)
            {
                pg = new ImportParameterGroup("3911", arg, importData);
                linArization = new ImportParameter("LinearisationTypeSel", arg, importData);
                pg.ParameterList.Add(linArization);

                if (selectedLinTyp.ValueInt == 0x0080)
                {
                    linArization.AddName("LinTabX");
                    linArization.AddName("LinTabY");
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabX") as InstanceVariableArray, importData.GetVariable("LinTabX") as InstanceVariableArray))
                        linArization.IsDifferent = true;
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabY") as InstanceVariableArray, importData.GetVariable("LinTabY") as InstanceVariableArray))
                        linArization.IsDifferent = true;

                }
            }
            // Added before StateSignals here, unlike in the Flex and Fmcw builders.
            if (selectedLinTyp != null)
                paraList.Add(pg);

            paraList.Add(new ImportParameterGroup("StateSignals", pages, arg, importData));

            selectedLinTyp = importData.GetVariable("FalseEchoCurveBlob");
            ImportParameter falseEcho;
            if ((selectedLinTyp != null) && (selectedLinTyp.ValueStr != ""))
            {
                // Disabled when the data came from a P2 device.
                pg = new ImportParameterGroup("178", arg, !importFromP2, importData);
                falseEcho = new ImportParameter("FalseEchoCurveBlob", arg, importData);
                falseEcho.Label = arg.Dictionary.Text("178");
                falseEcho.ImportValue = "";
                falseEcho.ActualValue = "";
                falseEcho.AddName("FalseSignalSuppression");
                falseEcho.AddName("FalseSignal");
                pg.ParameterList.Add(falseEcho);

                paraList.Add(pg);
            }

            // The Pin page is offered only by this builder.
            paraList.Add(new ImportParameterGroup("Pin", pages, arg, importData));

            if (plattform == "HART")
                paraList.Add(new ImportParameterGroup("HartVariables", pages, arg, !importFromP2, importData));
            if (plattform == "PB")
            {
                // As in the Flex builder, each PB function block group gathers five pages, and
                // each is disabled for P2 data.
                pg = new ImportParameterGroup("pieter_sId_311", arg, !importFromP2, importData);
                pg.AddPage("FB1", pages);
                pg.AddPage("ScalingPaFb1", pages);
                pg.AddPage("DampingPaFb1", pages);
                pg.AddPage("AlarmPaFb1", pages);
                pg.AddPage("OutputPaFb1", pages);
                paraList.Add(pg);

                pg = new ImportParameterGroup("pieter_sId_312", arg, !importFromP2, importData);
                pg.AddPage("FB2", pages);
                pg.AddPage("ScalingPaFb2", pages);
                pg.AddPage("DampingPaFb2", pages);
                pg.AddPage("AlarmPaFb2", pages);
                pg.AddPage("OutputPaFb2", pages);
                paraList.Add(pg);

                pg = new ImportParameterGroup("pieter_sId_313", arg, !importFromP2, importData);
                pg.AddPage("FB3", pages);
                pg.AddPage("ScalingPaFb3", pages);
                pg.AddPage("DampingPaFb3", pages);
                pg.AddPage("AlarmPaFb3", pages);
                pg.AddPage("OutputPaFb3", pages);
                paraList.Add(pg);
            }

            // Enabled only when the data is neither from P2 nor application-locked.
            ImportParameterGroup special = new ImportParameterGroup("Spezialparameter", pages, arg, !importFromP2 && !applicationLocked, importData);
            paraList.Add(special);

            // Selecting the laboratory parameters forces the special parameter group to be
            // selected too.
            pg = new ImportParameterGroup("31256", arg, !importFromP2 && !applicationLocked, importData);
            // The forced group is the special group built just above. grid_AfterEdit ticks and
            // locks its header row whenever this group's header is ticked.
            pg.ForceCheckGroups.Add(special);
            // Walks the whole device description, so the laboratory group is independent of any
            // page definition.
            foreach (Parameter item in arg.ParameterList.Items)
            {
                if (item.ImportOption == DeviceDescription.Parameter.ImportableStates.NotImportable)
                    continue;
                // Parameters of class "L" are collected here and hidden in the grid through
                // IsLabor.
                if ((string)item.GetPropertyValue("ParameterClass", "") == "L")
                {
                    // Each laboratory parameter reads both values like any other row, so
                    // unavailable ones are skipped on import.
                    ImportParameter ip = new ImportParameter(item.Name, arg, importData);
                    ip.IsLabor = true;
                    pg.ParameterList.Add(ip);
                }
            }
            // Added last; its header row is shown, but with every row flagged IsLabor it keeps
            // FromRow at 0 and is never restyled.
            paraList.Add(pg);
            // When no conversion file is loaded, the P2 mapping check below is skipped.
            XmlDocument xml = o.LoadConversion(arg.Context);
            if (xml != null)
            {
                // For P2 data every parameter without a mapping in the conversion file is marked
                // unavailable and shows "---".
                if (importFromP2)
                {
                    // Covers every group, including the hidden laboratory rows, so unmapped
                    // laboratory parameters are also left out of the import.
                    foreach (ImportParameterGroup item in paraList)
                    {
                        foreach (ImportParameter item1 in item.ParameterList)
                        {
                            // Looks for a Parameter element whose G3Name attribute equals the
                            // row's first name; extra names on the same row are not checked.
                            XmlElement el = xml.SelectSingleNode("VVO2/Parameters/Parameter[@G3Name=\"" + item1.Name[0] + "\"]") as XmlElement;
                            if (el == null)
                            {
                                // Only the stored side is overwritten; ActualValue keeps the
                                // device text.
                                item1.ImportValue = "---";
                                item1.Available = false;
                            }
                        }
                    }
                }
            }
            return paraList;
        }

        /// <summary>
        /// Same flow as the Flex builder, extended by a group for the connected sensor setting, a
        /// group for the user-defined pressure unit and densities, and, on HART, two current
        /// characteristics, two current outputs, a user-defined flow unit group and two totalizer
        /// groups.
        /// </summary>
        public ArrayList ImportParameterGroupListBar(DtmMethodArgument arg)
        {
            P3Functions o = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as P3Functions;
            DtmLibrary.ZalvarenSubDeviceId typ = new DtmLibrary.ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            string plattform = "HART";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.FfAi) plattform = "FF";
            if (typ.BusType == DtmLibrary.ZalvarenSubDeviceId.BusTypes.Profibus) plattform = "PB";
            InstanceVariables importData = (navigator as ImportAssiNavigator).ImportData;
            bool applicationLocked = false;
            // Both the physical value unit and the density unit of the stored data are aligned to
            // the device before formatting.
            o.ImportDeviceUnitCorrection(importData, arg, "DeviceUnits_PhysicalValueUnit", arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueStr);
            o.ImportDeviceUnitCorrection(importData, arg, "DeviceUnits_DensityUnit", arg.Variables.GetVariable("DeviceUnits_DensityUnit").ValueStr);
            DtmLibrary.ZalvarenSubDeviceId importDeviceTyp = new DtmLibrary.ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);
            if ((importData.GetVariable("ApplicationLocked") != null) && (importData.GetVariable("ApplicationLocked").ValueInt != 0))
                applicationLocked = true;
            ArrayList paraList = new ArrayList();
            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Pages pages = DtmMethodsBase.LoadPagesDefinition(arg.Context);

            // From here on groups are appended in display order.
            paraList = new ArrayList();
            ImportParameterGroup pg = new ImportParameterGroup("jonas_sId_235", arg, plattform != "FF", importData);
            pg.ParameterList.Add(new ImportParameter("DeviceTag", arg, importData));
            paraList.Add(pg);


            pg = new ImportParameterGroup("2236", arg, plattform != "FF", importData);
            if (plattform == "HART")
            {
                pg.ParameterList.Add(new ImportParameter("HartAddress", arg, importData));
                paraList.Add(pg);
            }
            if (plattform == "PB")
            {
                if (arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 2)
                {
                    pg.ParameterList.Add(new ImportParameter("PA_PB_DeviceAddress_Data", arg, importData));
                    paraList.Add(pg);
                }
            }

            // Amount of connected sensors
            pg = new ImportParameterGroup("pieter_sId_130802_112018", arg, importData); // Amount of connected sensors
            // A single-row group from a dictionary label.
            pg.ParameterList.Add(new ImportParameter("SensorSystemConfig_IsSlaveActive", arg, importData));
            paraList.Add(pg);

            paraList.Add(new ImportParameterGroup("Application", pages, arg, importData));

            // Hand-built group of unit and density settings from a dictionary label.
            pg = new ImportParameterGroup("2906", arg, importData);
            pg.ParameterList.Add(new ImportParameter("UserDefinedUnitPressure_UnitName", arg, importData));
            pg.ParameterList.Add(new ImportParameter("UserDefinedUnitPressure_BaseUnit", arg, importData));
            pg.ParameterList.Add(new ImportParameter("UserDefinedUnitPressure_BaseFactor", arg, importData));
            pg.ParameterList.Add(new ImportParameter("DeviceUnits_PressureUnit", arg, importData));
            pg.ParameterList.Add(new ImportParameter("ConfigInterfaceMeasuring_DensityUpperMedium", arg, importData));
            pg.ParameterList.Add(new ImportParameter("ConfigInterfaceMeasuring_DensityLowerMedium", arg, importData));
            pg.ParameterList.Add(new ImportParameter("DeviceUnits_TemperatureUnit", arg, importData));
            paraList.Add(pg);
            // Page-based groups follow the hand-built unit group.
            paraList.Add(new ImportParameterGroup("SensorMountingCorrection", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Adjustment", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("Damping", pages, arg, importData));

            InstanceVariable selectedLinTyp = importData.GetVariable("LinearisationTypeSel");
            ImportParameter linArization;
            if (selectedLinTyp != null)
            {
                pg = new ImportParameterGroup("3911", arg, importData);
                linArization = new ImportParameter("LinearisationTypeSel", arg, importData);
                pg.ParameterList.Add(linArization);

                if (selectedLinTyp.ValueInt == 0x0080)
                {
                    linArization.AddName("LinTabX");
                    linArization.AddName("LinTabY");
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabX") as InstanceVariableArray, importData.GetVariable("LinTabX") as InstanceVariableArray))
                        linArization.IsDifferent = true;
                    if (!CompareLinTable(arg.Variables.GetVariable("LinTabY") as InstanceVariableArray, importData.GetVariable("LinTabY") as InstanceVariableArray))
                        linArization.IsDifferent = true;

                }

                pg.ParameterList.Add(new ImportParameter("LinarizationCurve_SensorZeroToVesselTopDistance", arg, importData));
                pg.ParameterList.Add(new ImportParameter("LinarizationCurve_VesselHeight", arg, importData));
                // Here the linearisation group is added right after its own rows, so it comes
                // before LowFlowSuppression.
                paraList.Add(pg);
            }
            paraList.Add(new ImportParameterGroup("LowFlowSuppression", pages, arg, importData));
            if (plattform == "HART")
            {
                // Both current characteristic pages are offered only on HART.
                paraList.Add(new ImportParameterGroup("CurrentCharacteristic1", pages, arg, importData));
                paraList.Add(new ImportParameterGroup("CurrentCharacteristic2", pages, arg, importData));
            }
            paraList.Add(new ImportParameterGroup("Display", pages, arg, importData));
            paraList.Add(new ImportParameterGroup("StateSignals", pages, arg, importData));
            if (plattform == "HART")
            {
                paraList.Add(new ImportParameterGroup("Scaling", pages, arg, importData));
                paraList.Add(new ImportParameterGroup("CurrentOutput1", pages, arg, importData));
                paraList.Add(new ImportParameterGroup("CurrentOutput2", pages, arg, importData));
                paraList.Add(new ImportParameterGroup("HartVariables", pages, arg, true, importData));

                // The flow unit group and both totalizers exist only on HART.
                pg = new ImportParameterGroup("pieter_sId_84", arg, importData);
                pg.ParameterList.Add(new ImportParameter("UserDefinedUnitFlow_UnitName", arg, importData));
                pg.ParameterList.Add(new ImportParameter("UserDefinedUnitFlow_BaseUnit", arg, importData));
                pg.ParameterList.Add(new ImportParameter("UserDefinedUnitFlow_BaseFactor", arg, importData));
                pg.ParameterList.Add(new ImportParameter("FlowElementCharacteristic_DecimalPlacesDisplay", arg, importData));
                pg.ParameterList.Add(new ImportParameter("FlowElementCharacteristic_FlowValueMax", arg, importData));
                pg.ParameterList.Add(new ImportParameter("FlowElementCharacteristic_FlowValueMin", arg, importData));
                paraList.Add(pg);
                paraList.Add(new ImportParameterGroup("Totalizer1", pages, arg, true, importData));
                paraList.Add(new ImportParameterGroup("Totalizer2", pages, arg, true, importData));
            }
            if (plattform == "PB")
            {
                // The PB function block groups are the same three five-page groups as in the Flex
                // builder.
                pg = new ImportParameterGroup("pieter_sId_311", arg, true, importData);
                pg.AddPage("FB1", pages);
                pg.AddPage("ScalingPaFb1", pages);
                pg.AddPage("DampingPaFb1", pages);
                pg.AddPage("AlarmPaFb1", pages);
                pg.AddPage("OutputPaFb1", pages);
                paraList.Add(pg);

                pg = new ImportParameterGroup("pieter_sId_312", arg, true, importData);
                pg.AddPage("FB2", pages);
                pg.AddPage("ScalingPaFb2", pages);
                pg.AddPage("DampingPaFb2", pages);
                pg.AddPage("AlarmPaFb2", pages);
                pg.AddPage("OutputPaFb2", pages);
                paraList.Add(pg);

                pg = new ImportParameterGroup("pieter_sId_313", arg, true, importData);
                pg.AddPage("FB3", pages);
                pg.AddPage("ScalingPaFb3", pages);
                pg.AddPage("DampingPaFb3", pages);
                pg.AddPage("AlarmPaFb3", pages);
                pg.AddPage("OutputPaFb3", pages);
                paraList.Add(pg);
            }

            // A locked application disables the special parameter group.
            ImportParameterGroup spezial = new ImportParameterGroup("SpecialParameter", pages, arg, !applicationLocked, importData);
            paraList.Add(spezial);


            return paraList;
        }

        /// <summary>
        /// Runs after a cell edit and the grid has already stored the new value, so reading the
        /// check cell returns the new state.
        /// </summary>
        private void grid_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // Only user selection mode lets the user change checkboxes; in the other mode the grid
            // is not editable.
            if (importMode != DtmMethodsBase.ImportMode.UserSelection) return;
            // r is reused below as the loop variable for restyling.
            int r = e.Row;
            // Row 0 is the column header and is ignored.
            if (r > 0)
            {
                // Casts to ImportParameterGroup, which only holds for group header rows; parameter
                // rows carry an ImportParameter in UserData, so this relies on only header rows
                // being editable in user selection mode.
                ImportParameterGroup groupPara = (ImportParameterGroup)grid.Rows[e.Row].UserData;
                // Reads the bool that the checkbox cell now holds.
                groupPara.Checked = (bool)grid[e.Row, colCheck];
                // Checking a group also checks and locks its ForceCheckGroups; unchecking only
                // unlocks them and leaves them checked, so the user must clear them by hand.
                if (groupPara.ForceCheckGroups.Count > 0)
                {
                    // Example: in the Puls builder the laboratory group forces the special group.
                    // Ticking the laboratory header ticks and locks the special header and sets
                    // its Checked; unticking only unlocks it.
                    for (int i = 0; i < groupPara.ForceCheckGroups.Count; i++)
                    {
                        // Each forced group's Index must already have been set by a ShowTable
                        // method.
                        ImportParameterGroup forcedGroup = groupPara.ForceCheckGroups[i] as ImportParameterGroup;
                        if (groupPara.Checked)
                        {
                            grid.Rows[forcedGroup.Index][colCheck] = true;
                            grid.Rows[forcedGroup.Index].AllowEditing = false;
                            forcedGroup.Checked = true;
                        }
                        else
                        {
                            grid.Rows[forcedGroup.Index].AllowEditing = true;
                        }
                    }
                }
                
            }

            // Restyles every group, not only the edited one, because a forced group may have
            // changed its Checked state during this same edit.
            foreach (ImportParameterGroup group in parameterGroups)
            {
                // Every group is restyled according to its current Checked flag.
                if (group.FromRow > 0)
                    if (group.Checked)
                    {
                        // FromRow and ToRow span the group's parameter rows as filled in by the
                        // ShowTable methods; a group whose parameters were all skipped keeps
                        // FromRow at 0 and is passed over by the check above.
                        for (r = group.FromRow; r <= group.ToRow; r++)
                        {
                            // Rows between FromRow and ToRow are all parameter rows, because
                            // header rows come before FromRow and after the previous group's
                            // ToRow.
                            ImportParameter para = (ImportParameter)grid.Rows[r].UserData;
                            CellRange cell = grid.GetCellRange(r, colName, r, colValI);
                            // Checked groups use the "sel" styles and unchecked groups the "unsel"
                            // styles; unavailable rows stay "disabled" either way.
                            if (para.Available)
                                if (para.IsDifferent)
                                    cell.Style = grid.Styles["sel+diff"];
                                else
                                    cell.Style = grid.Styles["sel"];
                            else
                                cell.Style = grid.Styles["disabled"];
                        }
                    }
                    else
                    {
                        for (r = group.FromRow; r <= group.ToRow; r++)
                        {
                            ImportParameter para = (ImportParameter)grid.Rows[r].UserData;
                            CellRange cell = grid.GetCellRange(r, colName, r, colValI);
                            if (para.Available)
                                if (para.IsDifferent)
                                    cell.Style = grid.Styles["unsel+diff"];
                                else
                                    cell.Style = grid.Styles["unsel"];
                            else
                                cell.Style = grid.Styles["disabled"];
                        }

                    }
            }
        }

        /// <summary>
        /// Compares two linearisation tables by value: both null counts as equal, only one null as
        /// different. Only entries of tab1 are looked up in tab2 by ID, so extra entries in tab2 go
        /// unnoticed and an ID missing from tab2 counts as different.
        /// </summary>
        private bool CompareLinTable(InstanceVariableArray tab1, InstanceVariableArray tab2)
        {
            // Example: two missing tables count as equal, and a table missing on only one side
            // counts as different.
            if ((tab1 == null) && (tab2 == null)) return true;
            if ((tab1 == null) || (tab2 == null)) return false;
            // Walks tab1 only, so the result is not symmetric.
            foreach (InstanceVariable item in tab1.Variables)
            {
                // GetItemByID can return null here when tab2 lacks an ID of tab1; that counts
                // as a difference.
                InstanceVariable n = tab2.Variables.GetItemByID(item.ID);
                // Values are compared as doubles with exact equality. For example, entries with ID
                // 1 holding 0.0 and ID 2 holding 10.0 against 0.0 and 12.0 return false at the
                // second entry.
                if ((n == null) || (item.ValueDbl != n.ValueDbl))
                    return false;
            }
            // Reached only when every ID of tab1 was found in tab2 with an equal value.
            return true;
        }

        private void grid_BeforeSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
            // Selection changes are cancelled unless initialization is set, so the user cannot
            // move the grid cursor; checkbox edits still arrive through AfterEdit.
            if (!initialization) e.Cancel = true;
       }

        /// <summary>
        /// Runs once when the page loads.
        /// </summary>
        private void ImportControlUserOptions_Load(object sender, EventArgs e)
        {
            // Moves focus away from the grid to the next control after lblUserInfo when the page
            // loads.
            panelEdit.SelectNextControl(lblUserInfo, true, false, true, true);
        }

    }
}
