/*
 * A WinForms user control that shows echo records as rows in one details-mode ListView, with the
 * echo ID in a fixed 30-pixel first column. AddInit builds a seven-column header once. SetHeadline
 * then switches between seven and eight columns, and CalcColumnWidth shares the remaining width
 * equally. The ShowEchos overloads fill rows from EchodatenType or EchosDataP3, convert distances
 * into Unit, and highlight up to two echo IDs. Selection works both ways: a user click raises
 * SelectedEchoDataIdNo with the parsed ID, while SetSelectedEchoDataIdNo selects a row from code
 * with bSelectionChanging holding that event back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public class EchoTable : UserControl
    {
        /// <summary>
        /// Receives the ID of the selected echo, or -1 when no row is selected or its ID text does
        /// not parse.
        /// </summary>
        public delegate void SelectedEchoDataIdNoEvent(int iIdNo);

        /// <summary>
        /// Number of columns in use, 7 or 8 as set by AddInit and the SetHeadline overloads;
        /// CalcColumnWidth sizes columns 1 to iColCount-1 and sets any further column to width 0.
        /// </summary>
        int iColCount = 0;

        /// <summary>
        /// Target unit code passed to ConvertUnit; in the P3 path the codes 47 and 49 also change
        /// the number format.
        /// </summary>
        int iUnitId = 0;

        /// <summary>
        /// True while CalcColumnWidth runs, so listView1_Resize ignores any Resize raised meanwhile
        /// instead of starting the width calculation again.
        /// </summary>
        bool disableResize = false;
        private SelectedEchoDataIdNoEvent selectedEchoDataIdNoHandler = null;

        public event SelectedEchoDataIdNoEvent SelectedEchoDataIdNo
        {
            add { selectedEchoDataIdNoHandler += value; }
            remove { selectedEchoDataIdNoHandler -= value; }
        }
        /// <summary>
        /// Set by SetSelectedEchoDataIdNo so that selection changes made from code do not raise
        /// SelectedEchoDataIdNo.
        /// </summary>
        bool bSelectionChanging = false;

        /// <summary>
        /// Default header texts set in AddInit; the 8-column SetHeadline also uses Schwellwert as
        /// the first text of the column it adds, which it then overwrites.
        /// </summary>
        string ID;
        string Distanz;
        string Amplitude;
        string Breite;
        string NutzechoWahrsch;
        string RelativeAmplitude;
        string Schwellwert;

        /// <summary>
        /// Starts as the list's own back color, so highlighted rows differ only by bold font until
        /// HighlitColor is set.
        /// </summary>
        private Color highlitColor;

        private System.Windows.Forms.ListView listView1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first, because AddInit reads listView1.ClientSize and adds
        /// columns to listView1.
        /// </summary>
        public EchoTable()
        {
            this.InitializeComponent();
            AddInit();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new ListView();
			this.SuspendLayout();

			this.listView1.Alignment = System.Windows.Forms.ListViewAlignment.Left;
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(896, 208);
			this.listView1.TabIndex = 23;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.Resize += new System.EventHandler(this.listView1_Resize);
			this.listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);
			
			this.Controls.Add(this.listView1);
			this.Name = "EchoTable";
			this.Size = new System.Drawing.Size(896, 208);
			this.ResumeLayout(false);

		}
		#endregion
		private void AddInit()
        {
            ID = "ID";
            Distanz = "Distanz [m]";
            Amplitude = "Amplitude [dB]";
            Breite = "Breite [m]";
            NutzechoWahrsch = "Nutzechowahrsch. [%]";
            RelativeAmplitude = "Relative Amplitude [dB]";
            Schwellwert = "Schwellwert [dB]";

            // The ID column takes 30 px and the other six share the rest; for example, a client
            // width of 890 gives (860 / 7) - 1 = 121 px per column.
            int colWidth = ((listView1.ClientSize.Width - 30) / 7) - 1;

            listView1.Columns.Add(ID, 30, HorizontalAlignment.Center);
            listView1.Columns.Add(Distanz, colWidth, HorizontalAlignment.Center);
            listView1.Columns.Add(Amplitude, colWidth, HorizontalAlignment.Center);
            listView1.Columns.Add(Breite, colWidth, HorizontalAlignment.Center);
            listView1.Columns.Add(NutzechoWahrsch, colWidth, HorizontalAlignment.Center);
            listView1.Columns.Add(RelativeAmplitude, colWidth, HorizontalAlignment.Center);
            listView1.Columns.Add(Schwellwert, colWidth, HorizontalAlignment.Center);

            iColCount = listView1.Columns.Count;

            highlitColor = listView1.BackColor;
        }
        /// <summary>
        /// Passing -1 as an ID means no extra row is highlighted.
        /// </summary>
        public void ShowEchos(EchodatenType edt)
        {
            ShowEchos(edt, -1,-1);
        }
        public void ShowEchos(EchodatenType edt, int boldEcho)
        {
            ShowEchos(edt, boldEcho, -1);
        }
        public void ShowEchos(EchodatenType edt, int boldEcho, int boldEcho2)
        {
            // BeginUpdate and EndUpdate keep the list from redrawing after each added row.
            listView1.BeginUpdate();

            listView1.Items.Clear();
            if (edt != null)
            {
                foreach (EchoDataElement ede in edt.EchoDatenEK)
                {
                    System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem(ede.IdNr.ToString());
                    // OrtKorr and Laenge are converted from centimetres into iUnitId. Nutz is
                    // shown in tenths, so 853 becomes "85.3".
                    lvi.SubItems.Add(DtmLibrary.UnitConversionTable.ConvertUnit((double)ede.OrtKorr, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00"));
                    lvi.SubItems.Add(ede.AmpNorm.ToString("0"));
                    lvi.SubItems.Add(DtmLibrary.UnitConversionTable.ConvertUnit((double)ede.Laenge, (int)UnitValues.enDevDescr_cm, iUnitId).ToString("0.00"));
                    lvi.SubItems.Add((ede.Nutz / 10f).ToString("0.0"));
                    lvi.SubItems.Add(ede.RelAmplitude.ToString("0"));
                    lvi.SubItems.Add(ede.Schwellwert.ToString("0"));
                    listView1.Items.Add(lvi);
                    // The row just added is the last item, so that row gets the bold font and the
                    // highlight color.
                    if (ede.IdNr == boldEcho || ede.IdNr == boldEcho2)
                    {
                        listView1.Items[listView1.Items.Count - 1].Font = new Font(listView1.Font, FontStyle.Bold);
                        listView1.Items[listView1.Items.Count - 1].BackColor = highlitColor;
                    }
                }
            }

            listView1.EndUpdate();
        }
        public void ShowEchos(EchosDataP3 edt)
        {
            ShowEchos(edt, -1, -1);
        }
        public void ShowEchos(EchosDataP3 edt, int boldEcho)
        {
            ShowEchos(edt, boldEcho, -1);
        }
        /// <summary>
        /// Fills the P3 rows as one array and adds them with AddRange. When IsFlexP3 or IsFmcw is
        /// set, one cell is left out and the later values move one column to the left.
        /// </summary>
        public void ShowEchos(EchosDataP3 edt, int boldEcho, int boldEcho2)
        {
            listView1.BeginUpdate();

            listView1.Items.Clear();
            if (edt != null)
            {

                // Sized to the full echo array; the foreach fills every slot, so AddRange gets no
                // null entries.
                System.Windows.Forms.ListViewItem[] lvis = new ListViewItem[edt.EchoDatenP3.Length];
                int lvisIdx = 0;
                int tmp_boldIdx = -1;
                int tmp_boldIdx2 = -1;
                // Three decimals by default, none for unit code 49 and two for unit code 47.
                string formatStr = "0.000";
                if (this.iUnitId == 49)
                    formatStr = "0";
                if (this.iUnitId == 47)
                    formatStr = "0.00";
                foreach (EchoDataElementP3 ede in edt.EchoDatenP3)
                {
                    System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem(ede.IdNr.ToString());
                    lvi.SubItems.Add(DtmLibrary.UnitConversionTable.ConvertUnit(ede.Ort, (int)UnitValues.enDevDescr_m, iUnitId).ToString(formatStr));
                    lvi.SubItems.Add(ede.Amplitude.ToString("0.0"));
                    lvi.SubItems.Add(DtmLibrary.UnitConversionTable.ConvertUnit(ede.Laenge, (int)UnitValues.enDevDescr_m, iUnitId).ToString(formatStr));
                    if (!this.IsFlexP3)
                        lvi.SubItems.Add(ede.Stoerechow.ToString("0.0"));
                    lvi.SubItems.Add(ede.Messsicherheit.ToString("0.0"));
                    if (!this.IsFmcw)
                        lvi.SubItems.Add(ede.Mobilitaet.ToString("0.0"));
                    lvi.SubItems.Add(ede.Fuellstandsw.ToString("0.0"));
                    // Remembers the row index of each highlighted ID; if IDs repeat, the last
                    // match wins.
                    if (ede.IdNr == boldEcho)
                        tmp_boldIdx = lvisIdx;
                    if (ede.IdNr == boldEcho2)
                        tmp_boldIdx2 = lvisIdx;
                    lvis[lvisIdx++] = lvi;

                }
                listView1.Items.Clear();
                listView1.Items.AddRange(lvis);
                if (tmp_boldIdx >= 0)
                {
                    listView1.Items[tmp_boldIdx].Font = new Font(listView1.Font, FontStyle.Bold);
                    listView1.Items[tmp_boldIdx].BackColor = highlitColor;
                }
                if (tmp_boldIdx2 >= 0)
                {
                    listView1.Items[tmp_boldIdx2].Font = new Font(listView1.Font, FontStyle.Bold);
                    listView1.Items[tmp_boldIdx2].BackColor = highlitColor;
                }
            }

            listView1.EndUpdate();
        }

        /// <summary>
        /// Switches to the 7-column layout. The eighth column is removed only when the 8-column
        /// layout was active, so calling this twice is harmless.
        /// </summary>
        public void SetHeadline(string ID, string Distanz, string Amplitude, string Breite, string NutzechoWahrsch, string RelativeAmplitude, string Schwellwert)
        {
            if (iColCount == 8)
                listView1.Columns.RemoveAt(7);
            listView1.Columns[0].Text = ID;
            listView1.Columns[1].Text = Distanz;
            listView1.Columns[2].Text = Amplitude;
            listView1.Columns[3].Text = Breite;
            listView1.Columns[4].Text = NutzechoWahrsch;
            listView1.Columns[5].Text = RelativeAmplitude;
            listView1.Columns[6].Text = Schwellwert;
            iColCount = 7;
            CalcColumnWidth();
        }
        /// <summary>
        /// Switches to the 8-column layout and adds the extra column only when coming from seven,
        /// so no second column 7 is ever added.
        /// </summary>
        public void SetHeadline(string ID, string Distanz, string Amplitude, string Breite, string Stoerechow, string Messsicherheit, string Mobilitaet, string Fuellstandsw)
        {
            if (iColCount == 7)
            {
                int colWidth = ((listView1.ClientSize.Width - 30) / 7) - 1;
                listView1.Columns.Add(Schwellwert, colWidth, HorizontalAlignment.Center);
            }
            listView1.Columns[0].Text = ID;
            listView1.Columns[1].Text = Distanz;
            listView1.Columns[2].Text = Amplitude;
            listView1.Columns[3].Text = Breite;
            listView1.Columns[4].Text = Stoerechow;
            listView1.Columns[5].Text = Messsicherheit;
            listView1.Columns[6].Text = Mobilitaet;
            listView1.Columns[7].Text = Fuellstandsw;
            iColCount = 8;
            CalcColumnWidth();
        }

        private void dataGrid1_Resize(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Keeps the columns filling the list's width whenever the docked list changes size.
        /// </summary>
        private void listView1_Resize(object sender, EventArgs e)
        {
            if (disableResize) return;
            CalcColumnWidth();
        }
        /// <summary>
        /// Leaves the ID column unchanged. For an 890 px client width, 7 columns give (860 / 6) - 1
        /// = 142 px and 8 columns give (860 / 7) - 1 = 121 px.
        /// </summary>
        public void CalcColumnWidth()
        {
            disableResize = true;
            int colWidth = ((listView1.ClientSize.Width - 30) / (iColCount - 1)) - 1;
            
            for (int n = 1; n < iColCount; n++)
                listView1.Columns[n].Width = colWidth;
            
            // Any column beyond iColCount is hidden by setting its width to 0.
            for (int n = iColCount; n < listView1.Columns.Count; n++)
                listView1.Columns[n].Width = 0;
            
            disableResize = false;
        }
        /// <summary>
        /// Read by each ShowEchos call; changing it does not reformat rows that are already shown.
        /// </summary>
        public int Unit
        {
            get { return iUnitId; }
            set { iUnitId = value; }
        }

        /// <summary>
        /// Matches rows by the text of the ID cell and clears the selection on every other row. An
        /// unknown ID leaves no row selected.
        /// </summary>
        public void SetSelectedEchoDataIdNo(int iIdNo)
        {
            bSelectionChanging = true;
            foreach (System.Windows.Forms.ListViewItem lvi in listView1.Items)
            {
                if (lvi.SubItems[0].Text == iIdNo.ToString())
                {
                    lvi.Selected = true;
                    lvi.Focused = true;
                }
                else
                {
                    lvi.Selected = false;
                    lvi.Focused = false;
                }
            }
            bSelectionChanging = false;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!bSelectionChanging)
            {
                int selectedEchoIdNo = -1;
                // The sender is listView1, the only list wired to this handler.
                System.Windows.Forms.ListView.SelectedListViewItemCollection slni = (sender as System.Windows.Forms.ListView).SelectedItems;
                if (slni.Count > 0)
                {
                    string item = slni[0].SubItems[0].Text;
                    try
                    {
                        // If the ID text is not an integer, the exception is swallowed and -1 is
                        // reported.
                        selectedEchoIdNo = int.Parse(item);
                    }
                    catch
                    {
                    }
                }
                // Also raised with -1 when the selection is cleared, so subscribers learn that no
                // row is selected.
                if (selectedEchoDataIdNoHandler != null)
                    selectedEchoDataIdNoHandler(selectedEchoIdNo);
            }
        }

        /// <summary>
        /// Applied only to rows highlighted by later ShowEchos calls.
        /// </summary>
        public Color HighlitColor
        {
            get { return highlitColor; }
            set { highlitColor = value; }
        }
        /// <summary>
        /// When set, the P3 path leaves out the Mobilitaet cell.
        /// </summary>
        bool isFmcw = false;
        public bool IsFmcw
        {
            get { return isFmcw; }
            set { isFmcw = value; }
        }
        /// <summary>
        /// When set, the P3 path leaves out the Stoerechow cell.
        /// </summary>
        bool isFlexP3 = false;
        public bool IsFlexP3
        {
            get { return isFlexP3; }
            set { isFlexP3 = value; }
        }
    }
}
