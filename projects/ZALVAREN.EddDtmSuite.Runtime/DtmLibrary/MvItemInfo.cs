using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>Data a GetMvItemData function returns for one measured-value item.</summary>
    public class DynamicItemData
    {
    }

    /// <summary>
    /// A node of the measured-value and diagnosis lists the device families build: a group with
    /// sub-items (Items) and, at the top, blocks (Blocks). Pages and documentation render it.
    /// </summary>
    public class MvItemInfoList
    {
        public enum ViewTypeSelection { parammeterList, diagPage, diagTable }

        public string Name = "";
        public string Label = "";
        /// <summary>What the item shows, e.g. "Mw", "Variable", "Status", "Value", "Const".</summary>
        public string ContentType = "";
        public string ValueText = "";
        public string UnitText = "";
        public int ItemNo;
        public bool Visible = true;
        /// <summary>The page goes into the diagnosis log files (export).</summary>
        public bool DiagLogFiles;
        public ViewTypeSelection ViewType = ViewTypeSelection.parammeterList;
        /// <summary>Function that reads the item's value from the dynamic data; null for plain variables.</summary>
        public GetMvItemData DataFunction;
        public List<MvItemInfo> Items = new List<MvItemInfo>();
        /// <summary>Null for a flat list; the families that build blocks assign it.</summary>
        public MvItemInfoListCollection Blocks;

        public MvItemInfoList()
        {
        }

        public MvItemInfoList(string name, string label, ViewTypeSelection viewType, GetMvItemData dataFunction)
        {
            Name = name;
            Label = label;
            ViewType = viewType;
            DataFunction = dataFunction;
        }
    }

    /// <summary>One measured-value item: a variable (or a button, label ...) with its label.</summary>
    public class MvItemInfo : MvItemInfoList
    {
        public enum ContolTypeSelection { Text, textBox, label, button, Int32, Adaption, DYW }

        public ContolTypeSelection ControlType = ContolTypeSelection.Text;
        public int BlockNo;
        public string BlockType = "";
        /// <summary>Picture of the item's page, relative to the install folder.</summary>
        public string PictureFile = "";

        public MvItemInfo()
        {
        }

        /// <summary>Item of a device variable (a value box) with its label.</summary>
        public MvItemInfo(string name, string label)
        {
            Name = name;
            ControlType = ContolTypeSelection.textBox;
            Label = label;
        }

        /// <summary>Item of a device variable (a value box), labelled with the text of its parameter's LabelId (else its name).</summary>
        public MvItemInfo(string name, DtmMethodArgument arg)
        {
            Name = name;
            ControlType = ContolTypeSelection.textBox;
            Label = name;
            Parameter par = arg.ParameterList == null ? null : arg.ParameterList.Items.GetItemByName(name);
            string labelId = par == null ? "" : par.GetPropertyValue("LabelId", "") as string;
            if (!string.IsNullOrEmpty(labelId) && arg.Dictionary != null) Label = arg.Dictionary.Text(labelId);
        }

        public MvItemInfo(string name, string label, ContolTypeSelection controlType)
            : this(name, label)
        {
            ControlType = controlType;
        }

        public MvItemInfo(string name, string label, ContolTypeSelection controlType, GetMvItemData dataFunction)
            : this(name, label, controlType)
        {
            DataFunction = dataFunction;
        }

        /// <summary>Item with a fixed value text, e.g. a button and its caption.</summary>
        public MvItemInfo(string name, string label, string valueText, ContolTypeSelection controlType)
            : this(name, label, controlType)
        {
            ValueText = valueText;
        }
    }

    public class MvItemInfoListCollection : List<MvItemInfoList>
    {
    }

    /// <summary>A diagnosis table: column captions and widths, rows from its DataFunction.</summary>
    public class MvTableItemInfo : MvItemInfoList
    {
        public string[] Caption;
        public int[] ColumnWidth;

        public MvTableItemInfo(string name, string label, ViewTypeSelection viewType, string[] caption, int[] columnWidth, GetMvItemData dataFunction)
            : base(name, label, viewType, dataFunction)
        {
            Caption = caption;
            ColumnWidth = columnWidth;
        }
    }

    /// <summary>Value, unit and state of a measured value.</summary>
    public class DynamicValueParameter : DynamicItemData
    {
        public enum StateIconSelection { NoIcon, Warning }

        public string ValueText = "";
        public string UnitText = "";
        public StateIconSelection StateIcon = StateIconSelection.NoIcon;
        public string StateInfo = "";
    }

    /// <summary>Device state shown on a diagnosis page.</summary>
    public class DiagnosisItemDataDiagPage : DynamicItemData
    {
        public string ShortMessageText = "";
        public string ErrorText = "";
        public string PageMessageText = "";
        public DtmMethodsBase.StatusIconId Symbol = DtmMethodsBase.StatusIconId.unvisible;
        public string SymbolTooltip = "";
    }

    /// <summary>Text of one parameter on a diagnosis page.</summary>
    public class DiagnosisItemDataDiagParameter : DynamicItemData
    {
        public string Text = "";
    }

    /// <summary>Rows of a diagnosis table, one cell per column.</summary>
    public class DiagnosisItemDataDiagTable : DynamicItemData
    {
        private List<string[]> rows = new List<string[]>();

        public void AddRow(string[] cells)
        {
            rows.Add(cells);
        }

        public int RowCount
        {
            get { return rows.Count; }
        }

        public string[] GetRow(int index)
        {
            return rows[index];
        }
    }
}
