/*
 * Edits the false signal table held in the device variable "FalseSignal" through a grid on a
 * picture page. AddInitialisation builds a four-column table of doubles with a hidden ID column,
 * deserializes the variable into an EchodatenType or, when the platform is "P3", into a
 * FalseSignalsDataP3, and fillTab copies that model into the grid. Grid events call RefreshData,
 * which checks the rows with CheckDataGridToErrors, rebuilds the model from the rows, serializes
 * it and writes the text back to the variable with a status. The context menu deletes a row or the
 * whole table, and saves or loads the serialized model as a text file. Every branch picks se or
 * falseSigP3 by context.Plattform, and bNoRefresh keeps RefreshData idle while fillTab writes the
 * table.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Resources;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page deriving from specialPagePict; its panelParameter hosts panel1, which holds the grid,
	/// the change marker picture and the message box.
	/// </summary>
	public class stoersignalEditPage : ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.specialPagePict
	{
		private System.Windows.Forms.Panel panel1;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar dataGrid1;
		
		// unit of the values shown in the DataGrid
		private int convUnit = 45;

		/// <summary>
		/// Model used when the platform is not "P3"; it is set in AddInitialisation and replaced by
		/// a successful load.
		/// </summary>
		EchodatenType	se = null;
		/// <summary>
		/// Model used when the platform is "P3"; for a given platform only this one or se is filled
		/// and read.
		/// </summary>
		FalseSignalsDataP3 falseSigP3 = null;

		/// <summary>
		/// Table style whose MappingName equals the DataTable name, so its column styles apply to
		/// the grid.
		/// </summary>
		DataGridTableStyle m_dgts = null;

		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItemDeleteLine;
		private System.Windows.Forms.MenuItem menuItemDeleteList;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.MenuItem menuItemLoad;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RichTextBox rtMessages;

		/// <summary>
		/// Index of the hidden ID column, 3 for the column order built in AddInitialisation.
		/// </summary>
		private int m_iColID;

		/// <summary>
		/// Set true by fillTab for the duration of its writes; RefreshData does nothing while it is
		/// true.
		/// </summary>
		private bool bNoRefresh;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region constructor

		public stoersignalEditPage()
		{
			// Für die Unterstützung des Windows Form-Designers
			InitializeComponent();
			bNoRefresh = false;
		}


		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion constructor

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(stoersignalEditPage));
            this.panel1 = new System.Windows.Forms.Panel();
            this.rtMessages = new System.Windows.Forms.RichTextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.dataGrid1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItemDeleteLine = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteList = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemLoad = new System.Windows.Forms.MenuItem();
            this.panelParameter.SuspendLayout();
            this.pnlHd.SuspendLayout();
            this.panelPict.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.panel1);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Size = new System.Drawing.Size(616, 200);
            // 
            // pnlHd
            // 
            this.pnlHd.Name = "pnlHd";
            this.pnlHd.Size = new System.Drawing.Size(616, 24);
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // lblHd
            // 
            this.lblHd.Name = "lblHd";
            // 
            // panelPict
            // 
            this.panelPict.Name = "panelPict";
            this.panelPict.Size = new System.Drawing.Size(616, 200);
            // 
            // pictureHeader
            // 
            this.pictureHeader.Name = "pictureHeader";
            this.pictureHeader.Size = new System.Drawing.Size(616, 200);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.rtMessages);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.dataGrid1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(616, 200);
            this.panel1.TabIndex = 3;
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // rtMessages
            // 
            this.rtMessages.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
            this.rtMessages.BackColor = System.Drawing.Color.LightCoral;
            this.rtMessages.ForeColor = System.Drawing.Color.Black;
            this.rtMessages.Location = new System.Drawing.Point(396, 42);
            this.rtMessages.Name = "rtMessages";
            this.rtMessages.Size = new System.Drawing.Size(210, 60);
            this.rtMessages.TabIndex = 8;
            this.rtMessages.Text = "rtMessages";
            this.rtMessages.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(6, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(24, 24);
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // dataGrid1
            // 
            this.dataGrid1.AllowSorting = false;
            this.dataGrid1.AllRowsCanBeEmpty = true;
            this.dataGrid1.CaptionBackColor = System.Drawing.SystemColors.Control;
            this.dataGrid1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGrid1.CaptionForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.CaptionText = "Störsignaltabelle";
            this.dataGrid1.DataMember = "";
            this.dataGrid1.ErrorIcon = null;
            this.dataGrid1.ErrorListCol = new int[0];
            this.dataGrid1.ErrorListRow = new int[0];
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(36, 12);
            this.dataGrid1.MaxRowsAllowed = -1;
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.NotDeletableValueMax = 100;
            this.dataGrid1.NotDeletableValueMin = 0;
            this.dataGrid1.RowHeaderColNr = -1;
            this.dataGrid1.Size = new System.Drawing.Size(336, 178);
            this.dataGrid1.TabIndex = 5;
            this.dataGrid1.ShowContextMenu += new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar.ShowContextMenuEvent(this.dataGrid1_ShowContextMenu);
            this.dataGrid1.VerifyAndRefreshData += new ZALVAREN.EddDtmSuite.Runtime.GUI.DataGridWithVertScrollBar.VerifyAndRefreshDataEvent(this.dataGrid1_VerifyAndRefreshData);
            this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemDeleteLine,
            this.menuItemDeleteList,
            this.menuItem1,
            this.menuItemSave,
            this.menuItemLoad});
            // 
            // menuItemDeleteLine
            // 
            this.menuItemDeleteLine.Index = 0;
            this.menuItemDeleteLine.Text = "Zeile Löschen";
            this.menuItemDeleteLine.Click += new System.EventHandler(this.menuItemDeleteLine_Click);
            // 
            // menuItemDeleteList
            // 
            this.menuItemDeleteList.Index = 1;
            this.menuItemDeleteList.Text = "Tabelle Löschen";
            this.menuItemDeleteList.Click += new System.EventHandler(this.menuItemDeleteList_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // menuItemSave
            // 
            this.menuItemSave.Index = 3;
            this.menuItemSave.Text = "Tabelle Speichern";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemLoad
            // 
            this.menuItemLoad.Index = 4;
            this.menuItemLoad.Text = "Tabelle Laden";
            this.menuItemLoad.Click += new System.EventHandler(this.menuItemLoad_Click);
            // 
            // stoersignalEditPage
            // 
            this.AutoScroll = true;
            this.Name = "stoersignalEditPage";
            this.Size = new System.Drawing.Size(616, 424);
            this.panelParameter.ResumeLayout(false);
            this.pnlHd.ResumeLayout(false);
            this.panelPict.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Builds the table (start, end, amplitude and the hidden echo ID) and fills it with the
		/// false signal curve of the dataset.
		/// </summary>
		protected override bool AddInitialisation()
		{
			// Header texts come from the dictionary through the page description's ids.
			SetHeader(dictionary.Text(pg.HeaderId), dictionary.Text(pg.HeaderInfoId));
			initPicture(pg);

			// All four columns are typed double, which RefreshData and CheckDataGridToErrors rely
			// on when they cast cell values to double.
			DataTable dt = new DataTable("FalseSignal");
			foreach (string col in new string[] { "Start", "End", "Amp", "ID" })
				dt.Columns.Add(col, typeof(double));
			m_iColID = dt.Columns.IndexOf("ID");

			m_dgts = new DataGridTableStyle();
			m_dgts.MappingName = dt.TableName;
			foreach (DataColumn col in dt.Columns)
			{
				DataGridTextBoxColumn tbc = new DataGridTextBoxColumn();
				tbc.MappingName = col.ColumnName;
				tbc.HeaderText = col.ColumnName;
				// Empty cells show as blank text and stay DBNull, which the row checks treat as
				// incomplete.
				tbc.NullText = "";
				m_dgts.GridColumnStyles.Add(tbc);
			}
			// A zero width hides the ID from the user while keeping it in the table for
			// RefreshData.
			m_dgts.GridColumnStyles[m_iColID].Width = 0;
			dataGrid1.DataSource = dt;
			dataGrid1.TableStyles.Add(m_dgts);

			// The variable's text is the serialized model; the same format is written by save and
			// read by load.
			string data = devData.Variables["FalseSignal"].ValueStr;
			if (context.Plattform == "P3")
				falseSigP3 = FalseSignalsDataP3.DeSerialize(data);
			else
				se = EchodatenType.DeSerialize(data);
			// Runs after the grid is bound, since fillTab reads the table through
			// dataGrid1.DataTableSource.
			fillTab();
			return true;
		}

		private void fillTab()
		{
			DataTable dt = this.dataGrid1.DataTableSource;
			// Stops the grid events fired by refilling from running RefreshData over a half-filled
			// table.
			bNoRefresh = true;
			
			if (context.Plattform == "P3")
			{
				if (falseSigP3 != null)
				{
					// The table is cleared only when a model exists; with a null model the
					// existing rows stay.
					dt.Clear();
					DataRow newrow;

					for (int i = 0; i < falseSigP3.FalseSignalsCount; i++)
					{
						newrow = dt.NewRow();
						// P3 stores distances in unit 45 and the other platform in unit 48; the
						// grid shows them in convUnit.
						newrow["Start"] = UnitConversionTable.ConvertUnit(falseSigP3.FalseSignalDataP3[i].Begin,
							(int)UnitValues.enDevDescr_m, convUnit).ToString("0.00");
						newrow["End"] = UnitConversionTable.ConvertUnit(falseSigP3.FalseSignalDataP3[i].End,
							(int)UnitValues.enDevDescr_m, convUnit).ToString("0.00");
						newrow["Amp"] = falseSigP3.FalseSignalDataP3[i].Amplitude.ToString();
						newrow["ID"] = falseSigP3.FalseSignalDataP3[i].IdNr.ToString();

						dt.Rows.Add(newrow);
					}
				}
			}
			else
			{
				if (se != null)
				{
					dt.Clear();
					DataRow newrow;

					// AnzahlEchos bounds the loop, so only that many leading entries of
					// EchoDatenSE are shown.
					for (int i = 0; i < se.AnzahlEchos; i++)
					{
						newrow = dt.NewRow();
						newrow["Start"] = UnitConversionTable.ConvertUnit(se.EchoDatenSE[i].Anfang,
							(int)UnitValues.enDevDescr_cm, convUnit).ToString("0.00");
						newrow["End"] = UnitConversionTable.ConvertUnit(se.EchoDatenSE[i].Ende,
							(int)UnitValues.enDevDescr_cm, convUnit).ToString("0.00");
						newrow["Amp"] = se.EchoDatenSE[i].Amp.ToString();
						newrow["ID"] = se.EchoDatenSE[i].IdNr.ToString();

						dt.Rows.Add(newrow);
					}
				}
			}

			// Column widths are adjusted to the new content before refreshes are allowed again.
			this.dataGrid1.ResizeColumns();

			bNoRefresh = false;
		}

		#region Events

		/// <summary>
		/// Deletes the selected row; the model is rebuilt in RefreshData when the grid reports the
		/// change.
		/// </summary>
		private void menuItemDeleteLine_Click(object sender, System.EventArgs e)
		{
			dataGrid1.DeleteCurrentLine();
		}

		private void menuItemDeleteList_Click(object sender, System.EventArgs e)
		{
			// Empties the grid; as with row deletion, the variable is updated through RefreshData.
			dataGrid1.ClearData();
		}

		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
			// The file gets the serialized model of the current platform, the same text format
			// load accepts.
			SaveFileDialog sfdlg = new SaveFileDialog();

			sfdlg.CheckPathExists = true;
			sfdlg.ValidateNames  = true;

			// Overwriting is asked in saveFileDialog_FileOk through the framework question box
			// instead.
			sfdlg.OverwritePrompt = false;

			sfdlg.Filter = "Table (*.txt) | *.txt";
			sfdlg.AddExtension = true;
			sfdlg.DefaultExt   = ".txt";
			// The FileOk handler runs before the dialog closes and can cancel it to keep the
			// dialog open.
			sfdlg.FileOk += new System.ComponentModel.CancelEventHandler(saveFileDialog_FileOk);

			if(sfdlg.ShowDialog() == DialogResult.OK)
			{
				FileInfo fInfo = new FileInfo(sfdlg.FileName);
				// Create makes a new file or truncates an existing one, so the old content is
				// replaced.
				System.IO.FileStream fStream = fInfo.Create();
				System.IO.StreamWriter sWriter = new System.IO.StreamWriter(fStream);
				if (context.Plattform == "P3")
					sWriter.Write(falseSigP3.Serialize());
				else
					sWriter.Write(se.Serialize());

				sWriter.Flush();
				sWriter.Close();
										  
			}		
		}

		private void menuItemLoad_Click(object sender, System.EventArgs e)
		{
			bool bExt = false;

			OpenFileDialog ofdlg = new OpenFileDialog();

			ofdlg.CheckPathExists = true;
			ofdlg.ValidateNames  = true;

			ofdlg.Filter = "Table (*.txt) | *.txt";
			ofdlg.AddExtension = true;
			ofdlg.DefaultExt   = ".txt";

			if(ofdlg.ShowDialog() == DialogResult.OK)
			{
				FileInfo fInfo = new FileInfo(ofdlg.FileName);
				System.IO.FileStream fStream = fInfo.OpenRead();
				System.IO.StreamReader sReader = new System.IO.StreamReader (fStream);
				// The whole file is read as one string and handed to the platform's DeSerialize.
				string dataString = sReader.ReadToEnd();
				sReader.Close();
				if (context.Plattform == "P3")
				{
					// A null result means the file could not be parsed; the current data is then
					// kept and a message shown.
					FalseSignalsDataP3 tempEDP3 = FalseSignalsDataP3.DeSerialize(dataString);
					if (tempEDP3 != null)
						falseSigP3 = tempEDP3;
					else
						bExt = true;
				}
				else
				{
					EchodatenType tempED = EchodatenType.DeSerialize (dataString);
					if (tempED != null)
						se = tempED;
					else
						bExt = true;
				}

				if (! bExt)
				{
					// after load the table must be refreshed
					fillTab();
					// Stores the loaded text as it was read, not as reserialized.
					devData.Variables["FalseSignal"].ValueStr = dataString;
					// Marks the variable as changed offline, the same status RefreshData sets for
					// valid edits.
					devData.Variables["FalseSignal"].SetOfflineChanged();
					this.OnParameterChanged(false);
									  
				}
				else
				{
					// On a failed parse the grid and variable keep their old content and only the
					// message box shows.
					this.rtMessages.Text = dictionary.Text("3337");
					this.rtMessages.Visible = true;
				}


			}		
		}

		/// <summary>
		/// Used for cell changes; passing false makes the grid repaint after the data is stored.
		/// </summary>
		protected void RefreshData()
		{
			RefreshData(false);
		}

		protected void RefreshData(bool bCalledFromEvent)
		{
			DataTable dt = this.dataGrid1.DataTableSource;
						
			// Skipped while fillTab is writing the table.
			if (!bNoRefresh)
			{
				try
				{
					// k tracks the highest ID read so far in row order; a row without an ID gets k
					// plus one.
					int k = 0;
					int[] iaErrorList;
					int iCount = 0;

					if (context.Plattform == "P3")
					{

						if (falseSigP3 != null)
						{
							// Kept before the table is read back, so a real change can be told
							// apart from a plain cell move.
							string DataOld = falseSigP3.Serialize();

							bool WithoutErrors = CheckDataGridToErrors(out iaErrorList);
							dataGrid1.ErrorListRow = iaErrorList;

							// The array gets one slot per table row; only the first iCount slots
							// are filled.
							falseSigP3.FalseSignalDataP3 = new	FalseSignalDataElementP3[dt.Rows.Count];
							int i;
							DataRow dr;
							FalseSignalDataElementP3 ese;
					
							for (i = 0; i < dt.Rows.Count; i++)
							{
								dr = dt.Rows[i];

								ese = new FalseSignalDataElementP3();

								// Rows missing Start, End or Amp are skipped, so the array can be
								// longer than iCount and its tail stays null.
								if (dr["Start"] != System.DBNull.Value && dr["End"] != System.DBNull.Value && dr["Amp"] != System.DBNull.Value)
								{
									ese.Begin = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)dr["Start"], convUnit, (int)UnitValues.enDevDescr_m);
									ese.End = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)dr["End"], convUnit, (int)UnitValues.enDevDescr_m);
									ese.Amplitude = (double)dr["Amp"];
									if (dr["ID"] != System.DBNull.Value)
									{
										// The double ID is truncated toward zero, so 3.7 becomes
										// 3.
										int iID = (int)((double)dr["ID"]);
										ese.IdNr = iID;
										if (iID > k)
											k = iID;
									}
									else
									{
										// Rows without an ID get one above the highest ID met so
										// far, and the new ID is written back into the grid row.
										k++;
										ese.IdNr = k;
										dr["ID"] = k;
									}

									falseSigP3.FalseSignalDataP3[iCount++] = ese;

								}
							}

							falseSigP3.FalseSignalsCount = iCount;
							// The status is set before serializing, so it is part of the text
							// compared with DataOld.
							falseSigP3.Status = FalseSignalsDataP3.CurveStates.valid;

							string DataNew = falseSigP3.Serialize();

							// Invalid data is still stored, but marked as changed on the device
							// side rather than offline.
							if (!WithoutErrors)
							{
								devData.Variables["FalseSignal"].ValueStr = DataNew;
								devData.Variables["FalseSignal"].Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
								this.OnParameterChanged(false);
							}
							else if (DataNew != DataOld || devData.Variables["FalseSignal"].Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
							{
								devData.Variables["FalseSignal"].ValueStr = DataNew;
								devData.Variables["FalseSignal"].SetOfflineChanged();
								this.OnParameterChanged(false);

								// Shows the change marker; OnParameterStatusChanged hides it
								// again.
								pictureBox1.Visible = true;
							}
						
						}
					}

					else
					{
						if (se != null)
						{
						
							string DataOld = se.Serialize();

							bool WithoutErrors = CheckDataGridToErrors(out iaErrorList);
							dataGrid1.ErrorListRow = iaErrorList;
						
							// Same rebuild as the P3 branch, but with integer centimetre distances
							// and an integer amplitude.
							se.EchoDatenSE = new	ZALVAREN.EddDtmSuite.Runtime.StoerEchoDataElement[dt.Rows.Count];
							int i;
							DataRow dr;
							StoerEchoDataElement ese;
					
							for (i = 0; i < dt.Rows.Count; i++)
							{
								dr = dt.Rows[i];

								ese = new ZALVAREN.EddDtmSuite.Runtime.StoerEchoDataElement();

								if (dr["Start"] != System.DBNull.Value && dr["End"] != System.DBNull.Value && dr["Amp"] != System.DBNull.Value)
								{
									// Adding 0.5 before the int cast rounds positive values to the
									// nearest unit.
									ese.Anfang = (int)(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)dr["Start"], convUnit, (int)UnitValues.enDevDescr_cm) + 0.5);
									ese.Ende = (int)(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)dr["End"], convUnit, (int)UnitValues.enDevDescr_cm) + 0.5);
									// The amplitude is truncated, not rounded, so 7.9 is stored as
									// 7.
									ese.Amp = (int)(double)dr["Amp"];
									if (dr["ID"] != System.DBNull.Value)
									{
										int iID = (int)((double)dr["ID"]);
										ese.IdNr = iID;
										if (iID > k)
											k = iID;
									}
									else
									{
										k++;
										ese.IdNr = k;
										dr["ID"] = k;
									}

									se.EchoDatenSE[iCount++] = ese;
								}
							}

							se.AnzahlEchos = iCount;
							se.Status = EchodatenType.CurveStates.valid;
							string DataNew = se.Serialize();

							if (!WithoutErrors)
							{
								devData.Variables["FalseSignal"].ValueStr = DataNew;
								devData.Variables["FalseSignal"].Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
								this.OnParameterChanged(false);
							}
							else if (DataNew != DataOld || devData.Variables["FalseSignal"].Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
							{
								devData.Variables["FalseSignal"].ValueStr = DataNew;
								devData.Variables["FalseSignal"].SetOfflineChanged();
								this.OnParameterChanged(false);
							
								pictureBox1.Visible = true;
							}
						}
					}	 

					// When called from the grid's own event the grid repaints itself.
					if (!bCalledFromEvent)
						dataGrid1.Refresh();

				}		
				catch 
				{
				}

			}
		}

		// checks the table rows and shows the error message
		protected bool CheckDataGridToErrors(out int[] iaErrorList)
		{
			string sMessage = "";
			
			int i;
			bool bDataOk = true;
			// Row count of the bound table; rows are read below through the grid indexer with
			// column 0 for Start, 1 for End and 2 for Amp.
			long lRows = ((DataTable)dataGrid1.DataSource).Rows.Count;
			ArrayList alError = new ArrayList();

			for (i = 0; i < lRows; i++)
			{
				if ((dataGrid1[i, 0] == System.DBNull.Value) || 
					(dataGrid1[i, 1] == System.DBNull.Value) || 
					(dataGrid1[i, 2] == System.DBNull.Value))
				{
					alError.Add(i);
					// A blank message keeps the box hidden for empty cells while still reporting
					// the row as faulty.
					if (sMessage == "")
						sMessage = " ";
					bDataOk = false;
					continue;
				}
                			
				// Only a start beyond the end is an error; equal start and end pass.
				if ((double)dataGrid1[i, 0] > (double)dataGrid1[i, 1])
				{
					alError.Add(i);
					// A later faulty row overwrites the message of an earlier one, so the text
					// names the last fault found.
					sMessage = dictionary.Text("axel_sId_8");
					bDataOk = false;
					System.Diagnostics.Trace.WriteLine("Error in Row " + i.ToString(), "CheckDataGridToErrors");
					continue;
				}
			}

			// More than 33 rows makes the whole table invalid, whatever the single rows hold.
			if (lRows > 33)
			{
				sMessage = dictionary.Text("axel_sId_5", "33");
				bDataOk = false;
			}

			// The row indexes become the grid's ErrorListRow in RefreshData.
			iaErrorList = (int[])alError.ToArray(typeof(int));

			// The text is written only when it differs from what the box already shows.
			if (!this.rtMessages.Text.Equals(sMessage))
				this.rtMessages.Text = sMessage;

			// The box stays hidden when the message is empty or the single blank used for empty
			// cells.
			this.rtMessages.Visible = sMessage.Trim() != "";

			return bDataOk;
		}

		/// <summary>
		/// Called when the parameter status changes; it hides the marker set by RefreshData.
		/// </summary>
		public override void OnParameterStatusChanged()
		{
			// Hides the changed marker once the parameter status is reset elsewhere.
			pictureBox1.Visible = false;
		}


		private void panel1_Resize(object sender, System.EventArgs e)
		{
			int h = panel1.Height - dataGrid1.Top - 5;
			// Rounds the height down to 8 plus whole 17-pixel rows; for example 200 less 12 less 5
			// gives 183, cut to 178.
			h = h - ((h - 8) % 17);
			
			// The height is set only when it differs, which avoids a redundant resize of the grid.
			if (dataGrid1.Height != h)
				dataGrid1.Height = h;
		}

		private void saveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only a SaveFileDialog sender is handled; for any other sender the dialog proceeds.
			if (sender is SaveFileDialog)
			{
				SaveFileDialog sfdlg = sender as SaveFileDialog;

				string path = sfdlg.FileName;
				// An empty name keeps the dialog open.
				if (path == "")
					e.Cancel = true;
				else 
					if (File.Exists(path))
				{
					// ask "You will overwrite ..."
					DialogResult res = this.context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("axel_sId_120",path), MessageBoxButtons.YesNo);
					if (res == DialogResult.No)
						e.Cancel = true;

				}
			}

		}
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// Every move of the current cell stores the table, so an edited cell is taken over
			// when the user leaves it.
			RefreshData();
		}

		private void dataGrid1_ShowContextMenu(object sender, System.Drawing.Point pCurrentPosition)
		{
			// The point comes in grid coordinates and is turned into page coordinates, since the
			// menu is shown relative to the page.
			contextMenu1.Show(this, PointToClient( dataGrid1.PointToScreen(pCurrentPosition)));
		}

		private void dataGrid1_VerifyAndRefreshData(object sender)
		{
			// Passes true so RefreshData skips its own Refresh call.
			RefreshData(true);
		}
		#endregion


	}
}
