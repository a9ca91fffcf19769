/*
 * Records measured values from device dynamic-value service results into a trend file and keeps
 * listeners informed through the NewTrendData event. NewFile builds the column and menu layout of
 * a fresh trend from the list returned by the "MeasValueTrendList" function, either grouped in
 * blocks or as a flat item list, and stores that list in mwList. ServiceCallback then matches each
 * DynVal element by name against trendData.alName to fill one sample row, appends it with AddData,
 * notifies listeners, writes it to the file and checks the size limit. OpenFile, SaveFileAs and
 * NewDataSet load and store trend files through dialogs. The flags bRecordOn, bNewTrend,
 * bLoadUnits, bEmptyFile and bFileSaved are shared by all of these. SetEnv and Host must be set
 * before NewFile, ServiceCallback or RecordOn run, since they dereference context, devData,
 * dictionary and host.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using DtmContext = ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using Variables = ZALVAREN.EddDtmSuite.Runtime.Variables;
using Text = ZALVAREN.EddDtmSuite.Runtime.Text;
using InstanceVariables = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using Parameters = ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters;
using GUI = ZALVAREN.EddDtmSuite.Runtime.GUI;
using DeviceDescription = ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using DtmLibrary = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  public class DtmTrendManager : TrendManagerBase
	{
		/// <summary>
		/// Raised with the current trend data when a new layout is built, a sample row is added, a
		/// file is loaded or units change; the Synchronized attribute makes add and remove lock on
		/// the instance.
		/// </summary>
		public event NewTrendDataEvent NewTrendData
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { newTrendDataDelegate += value; }
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { newTrendDataDelegate -= value; }
		}
		/// <summary>
		/// Raised by OpenFile with the wait cursor before a chosen file is read and with the
		/// default cursor after reading.
		/// </summary>
		public event SetCursorEvent SetCursor
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { setCursorDelegate += value; }
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { setCursorDelegate -= value; }
		}
		/// <summary>
		/// Raised by CheckMaxFileSize only while ServiceRecordActive is true; without service
		/// recording the size limit stops recording instead.
		/// </summary>
		public event MaximumFileSizeReachedEvent MaximumFileSizeReached
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { maxFileSizeEvent += value; }
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { maxFileSizeEvent -= value; }
		}

		/// <summary>
		/// Backing delegates for the three events; the class invokes them directly.
		/// </summary>
		private NewTrendDataEvent newTrendDataDelegate;
		private SetCursorEvent setCursorDelegate;
		private MaximumFileSizeReachedEvent maxFileSizeEvent;

		#region Member Variables

		/// <summary>
		/// While false, ServiceCallback still refreshes displayed values and units but leaves the
		/// sample lists empty, so no row is added.
		/// </summary>
		protected bool bRecordOn;
		/// <summary>
		/// Supplies online device data and DoActions; NewFile, ServiceCallback and the RecordOn
		/// setter call it, so it must be set through Host first.
		/// </summary>
		protected GUI.IHostInterface host;
		/// <summary>
		/// Description of the trended measured values; null means no layout exists yet, and
		/// ServiceCallback then calls NewFile and gives up if it is still null. A failing NewFile
		/// resets it to null.
		/// </summary>
		protected DtmLibrary.MvItemInfoList mwList = null;

		/// <summary>
		/// True while the current trend is a recording (set by NewFile and by RecordOn = true),
		/// false after a file was opened; IsRecordFile exposes it to the non-dynamic-values branch
		/// of ServiceCallback.
		/// </summary>
		protected bool bRecordFile = false;
		/// <summary>
		/// Cleared by NewFile; while still set, OnParameterChanged creates the first trend and
		/// ServiceCallback processes dynamic values even when not recording.
		/// </summary>
		protected bool bFirstUpload = true;
		/// <summary>
		/// True until the first row is added to a new trend; that first row clears bFileSaved so
		/// the user is asked to save later.
		/// </summary>
		protected bool bEmptyFile = true;
		/// <summary>
		/// Requests a unit and format refresh from the next dynamic values and one extra
		/// notification; ServiceCallback clears it after that pass.
		/// </summary>
		protected bool bLoadUnits = true;
		/// <summary>
		/// Chooses the CheckMaxFileSize reaction: false stops recording, true raises
		/// MaximumFileSizeReached.
		/// </summary>
		protected bool bServiceRecordActive = false;
		
		/// <summary>
		/// Connection state seen on the previous SetEnv call, so that autostart and the offline row
		/// happen only on a change.
		/// </summary>
		protected DtmContext.ConnectionStates lastState = DtmContext.ConnectionStates.Disconnected;
		
		/// <summary>
		/// Item count of the flat measured-value list at layout time; a different count in a later
		/// list makes ServiceCallback rebuild the trend.
		/// </summary>
		protected int iNrOfMeasValues = 0;

		#endregion


        /// <summary>
        /// Creates a DtmTrendV1 trend file and puts every flag into its start state;
        /// ServiceRecordActive is set through its property.
        /// </summary>
        public DtmTrendManager()
		{
			trendFile = new DtmTrendV1();
            bNewTrend = false;
            bRecordFile = false;
            bFirstUpload = true;
            bRecordOn = false;
            bEmptyFile = true;
            bLoadUnits = true;
            lastState = DtmContext.ConnectionStates.Disconnected;
            iNrOfMeasValues = 0;
            ServiceRecordActive = false;
		}

		/// <summary>
		/// Write-only; the host is used for device data and for the DoActions notifications.
		/// </summary>
		public GUI.IHostInterface Host
		{
			set { host = value; }
		}

		/// <summary>
		/// Hands the environment to the base class first, so context, devData and dictionary are
		/// current before the connection-state checks run. Nothing beyond the base call happens
		/// when context is null.
		/// </summary>
		public override void SetEnv(InstanceVariables devData, Parameters parList, DtmContext context, Text.TextProvider dictionary)
		{
			base.SetEnv(devData, parList, context, dictionary);

			if (context != null)
			{
				if (context.ConnectionState != lastState)
				{
					// Autostart applies on any state change except a change into Tracing; RecordOn
					// = true also calls host.DoActions, so Host must already be set.
					if ((context.ConnectionState != DtmContext.ConnectionStates.Tracing) && (context.SpecificFunctionContext.StartOptions.TrendAutostart))
					{
						RecordOn = true;
					}

					//line break if connection gets lost
					if (context.ConnectionState == DtmContext.ConnectionStates.DTMOffline)
					{
						// The curve is closed by repeating the last sample one second later with
						// 1000 as the third AddData argument, e.g. a last sample at 10:00:05 gets
						// a copy at 10:00:06 with the same values.
						TrendData data;
						GetTrendCurve(out data);
						
						if (data != null)
						{
							int curveCount = data.GetCurveCount();
							// Index of the last sample; an empty trend gives -1 and is left
							// untouched.
							int dataLength = data.GetLength() - 1;
							if (dataLength >= 0)
							{
								double[] values = new double[curveCount];
								for (int i = 0; i < curveCount; i++)
								{
									values[i] = data.GetCurveVal(i, dataLength);
								}

								// The repeated row uses the last value of every curve, read from
								// the same index for each curve.
								data.AddData(data.GetXVal(dataLength).AddSeconds(1), values, 1000);
							}
						}
					}
				}

				// Stored on every call, including calls without a state change.
				lastState = context.ConnectionState;
			}
		}

		#region IExchangeFile Member

		/// <summary>
		/// Marks the trend as saved so the parameterless NewFile shows no save prompt, builds the
		/// new layout, then saves it under the given directory and base name, with any extension in
		/// sFilepathWithoutExt dropped.
		/// </summary>
		public override string NewFile(string sFilepathWithoutExt)
		{
		    bFileSaved = true;
		    NewFile();

			// Path.GetDirectoryName and GetFileNameWithoutExtension split the argument, e.g.
			// "C:\Data\run1" becomes directory "C:\Data" and name "run1".
			trendFile.SaveFileAs(Path.GetDirectoryName(sFilepathWithoutExt), Path.GetFileNameWithoutExtension(sFilepathWithoutExt));
            bNewTrend = true;
            // Set after NewFile, which had set it to true, so the first recorded row no longer
            // clears bFileSaved for this file that was already saved.
            bEmptyFile = false;

		    // GetFilename comes from the base class and reports the file name after SaveFileAs.
		    return GetFilename();
		}


		/// <summary>
		/// Builds a new trend layout. It first offers to save unsaved data, then clears the
		/// temporary trend file, fills the header from device variables and builds parallel column
		/// and menu lists from the "MeasValueTrendList" result. It returns the temporary file name
		/// with extension, "" on Cancel, or the old name if the layout failed before the name was
		/// set.
		/// </summary>
		public override string NewFile()
		{
            bFirstUpload = false;

			// The prompt only appears with licence value 1; Yes saves, No discards the current
			// trend, Cancel returns "" and leaves the current trend and mwList unchanged.
			if (!bFileSaved && context != null && context.DtmLicence == 1)
			{
				string sFile = "";
				DialogResult dResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("dev_sId_117"), dictionary.Text("35"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
				if (dResult == DialogResult.Yes)
				{
					sFile = SaveFileAs();
					// SaveFileAs returns "" when its dialog is cancelled or private dialogs are
					// disabled, and the method then starts over, asking the same question again.
					if (sFile == "")
						return NewFile();
				}
				else if (dResult == DialogResult.Cancel)
					return "";
			}

            // From here on the previous trend is discarded, so the new empty trend counts as saved
            // until its first row arrives.
            bFileSaved = true;
		    bRecordFile = true;
			trendFile.CloseFile();
			// Temporary file "<serial>_Trend" plus the trend extension in the temp folder, e.g.
			// serial "4711" gives "4711_Trend" with DtmTrendExt; the same name and folder are
			// assigned to trendFile further down.
			string sAbsoluteTrendFileSrc = Path.Combine(Path.GetTempPath(), devData.GetVariable("Serialnumber").ValueStr + "_Trend" + TrendFileBase.DtmTrendExt);
			try
			{
				if (File.Exists(sAbsoluteTrendFileSrc))
					File.Delete(sAbsoluteTrendFileSrc);
			}
			catch {}

            // After NewFile, GetValue returns the fresh, empty trend data that the layout lists
            // are appended to.
            trendFile.NewFile();

            TrendData td;
            trendFile.GetValue(out td);

		    // A result that is not DtmTrendData makes trendData null, and the first access inside
		    // the try block throws into the catch.
		    DtmTrendData trendData = td as DtmTrendData;

			// Any exception in the layout build is caught at the end of this block and leaves
			// mwList null, so the next dynamic-values callback tries NewFile again.
			try
			{
                trendData.deviceTrendInfo.DtmVersion = GetFormatedDtmVersion(context.DtmVersion);
                trendData.trendSensorInfo.DeviceName = devData.GetVariable("DeviceName").ValueStr;
                trendData.trendSensorInfo.DeviceTypeNo = devData.GetVariable("SubDeviceType").ValueStr;
                trendData.trendSensorInfo.SerialNumber = devData.GetVariable("Serialnumber").ValueStr;
                trendData.trendSensorInfo.Tag = devData.GetVariable("DeviceTag").ValueStr;
                trendData.trendSensorInfo.UnitTableSelection = context.TypeData.UnitTableSelection;

				// The function set is chosen by the namespace in the context and provides
				// "MeasValueTrendList" through InvokeFunction.
				DtmLibrary.DtmMethodsBase cDtmMethods = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
				// Despite its name, this variable holds the host's online device data, which is
				// passed to the list function.
				InstanceVariables offlineDevData = host.GetOnlineDeviceData();

				// The shape of the result decides the layout: non-null Blocks gives the block
				// layout below, otherwise the flat Items list is used.
				mwList = (DtmLibrary.MvItemInfoList)cDtmMethods.InvokeFunction("MeasValueTrendList",
					new DtmLibrary.DtmMethodArgument(offlineDevData, context, dictionary, 0, parList), "");

                // Block layout: each index of alName, alMinValue and the ColEntry lists is one
                // trend column, while MenuEntry lists also hold one parent entry per "mst" block,
                // so menu indices run ahead of column indices and alIndexOfCol maps a menu entry
                // to its column.
                if (mwList.Blocks != null)
                {
                    ArrayList alDoubleValues = new ArrayList();
                    ArrayList alFormats = new ArrayList();
                    ArrayList alStatuses = new ArrayList();

                    string sParentName = "";
                    int iValueId = 1;

                    // Menu index of the latest "mst" parent entry, taken from the ArrayList.Add
                    // return value; "ab" blocks seen before any "mst" block get -1.
                    int iParentPosition = -1;

					// iSub is kept between blocks, so each "ab" block is numbered with the last
					// "mst" block seen, or 0 before any.
					int iSub = 0;
					int iColNr = 0;

                    foreach (DtmLibrary.MvItemInfoList mwSub in mwList.Blocks)
                    {
                        // Prefix tests here are case-insensitive; "mst" blocks give one column per
                        // value item, "ab" blocks one column per block, other blocks none.
                        if (mwSub.Name.ToLower().StartsWith("mst"))
                        {
                            sParentName = mwSub.Label;
							
							// Parses the block name from its fifth character on, e.g. a name
							// "MST_2" passes "2" to IntParse.
							iSub = DtmLibrary.DtmMethodsBase.IntParse(mwSub.Name.Substring(4));
                            // The parent menu entry has no column, hence alIndexOfCol -1 and empty
                            // value and status ids.
                            trendData.MenuEntry.alIsParent.Add(true);
                            iParentPosition = trendData.MenuEntry.alParentPosition.Add(-1);
                            trendData.MenuEntry.alValueId.Add("");
                            trendData.MenuEntry.alStatusId.Add("");
                            trendData.MenuEntry.alText.Add("");
                            trendData.MenuEntry.alTextId.Add("6123");
                            trendData.MenuEntry.alMstNr.Add("0");
							trendData.MenuEntry.alTypeNr.Add(iSub.ToString());
                            trendData.MenuEntry.alIndexOfCol.Add(-1);
							trendData.MenuEntry.alUserVisibility.Add(true);

                            // Every item of an "mst" block except status items becomes one column.
                            for (int i2 = 0; i2 < mwSub.Items.Count; i2++)
                            {
                                DtmLibrary.MvItemInfoList mwValue = mwSub.Items[i2] ;
                                // Status items get no column; ServiceCallback copies their status
                                // onto the value columns of the same block.
                                if (!mwValue.Name.ToLower().EndsWith("status"))
                                {
                                    string sTextId = "";
                                    string sUnitTextId = "";
                                    string sName1 = mwValue.Name;
                                    bool bUserVisibility = true;

                                    double minValue = 0.0;
                                    double maxValue = 1.0;

                                    // The item name picks the default scale range from
                                    // function-block variables of block iSub; a missing variable
                                    // leaves the start value, 0..1 or 0..100 depending on the
                                    // case, in place.
                                    switch (sName1)
                                    {
                                    case "MW_phys":
										if (devData.GetVariable("FbAdjustMinPhysical", "FB", iSub) != null)
											minValue = devData.GetVariable("FbAdjustMinPhysical", "FB", iSub).ValueDbl;
										if (devData.GetVariable("FbAdjustMaxPhysical", "FB", iSub) != null)
											maxValue = devData.GetVariable("FbAdjustMaxPhysical", "FB", iSub).ValueDbl;
                                        sTextId = "3804";
                                        break;
                                    case "MW_skal":
										if (devData.GetVariable("FbScalingMin", "FB", iSub) != null)
											minValue = devData.GetVariable("FbScalingMin", "FB", iSub).ValueDbl;
										if (devData.GetVariable("FbScalingMax", "FB", iSub) != null)
											maxValue = devData.GetVariable("FbScalingMax", "FB", iSub).ValueDbl;
                                        sTextId = "10";
                                        break;
                                    case "MW_proz":
                                        minValue = 0.0;
                                        maxValue = 100.0;
										if (devData.GetVariable("FbAdjustMinPercent", "FB", iSub) != null)
											minValue = devData.GetVariable("FbAdjustMinPercent", "FB", iSub).ValueDbl;
										if (devData.GetVariable("FbAdjustMaxPercent", "FB", iSub) != null)
											maxValue = devData.GetVariable("FbAdjustMaxPercent", "FB", iSub).ValueDbl;
                                        sTextId = "9";
                                        break;
                                    case "MW_linproz":
                                        minValue = 0.0;
                                        maxValue = 100.0;
										if (devData.GetVariable("FbAdjustMinPercent", "FB", iSub) != null)
											minValue = devData.GetVariable("FbAdjustMinPercent", "FB", iSub).ValueDbl;
										if (devData.GetVariable("FbAdjustMaxPercent", "FB", iSub) != null)
											maxValue = devData.GetVariable("FbAdjustMaxPercent", "FB", iSub).ValueDbl;
                                        sTextId = "11";
                                        break;
                                    case "MW_schalt":
                                        minValue = 0.0;
                                        maxValue = 1.0;
                                        sUnitTextId = "1100";
                                        sTextId = "7315";
                                        break;
                                    default:
										if (devData.GetVariable("FbAdjustMinPercent", "FB", iSub) != null)
											minValue = devData.GetVariable("FbAdjustMinPercent", "FB", iSub).ValueDbl;
										if (devData.GetVariable("FbAdjustMaxPercent", "FB", iSub) != null)
											maxValue = devData.GetVariable("FbAdjustMaxPercent", "FB", iSub).ValueDbl;
                                        sTextId = "";
                                        break;
                                    }
                                    // A label found in the dictionary replaces the text id from
                                    // the switch with the key of the first match.
                                    if (mwValue.Label != "")
                                    {
                                        ArrayList alFind = dictionary.Search(mwValue.Label, true, true);
    
                                        if (alFind.Count > 0)
                                        {
                                            sTextId = ((DictionaryEntry)alFind[0]).Key.ToString();
                                        }
                                    }
    
                                    // The range is stored so that min ≤ max, e.g. device limits
                                    // 100 and 0 are stored as min 0 and max 100.
                                    trendData.alMinValue.Add(minValue <= maxValue ? minValue: maxValue);
                                    trendData.alMaxValue.Add(minValue <= maxValue ? maxValue : minValue);
    
                                    trendData.alValueName.Add(sTextId);
                                    trendData.alValueNameNr.Add("");
                                    trendData.alParentName.Add("6123");
                                    trendData.alParentNameNr.Add(iSub.ToString());
                                    trendData.alValueUnits.Add(sUnitTextId);
                                    trendData.alValueUnitStrings.Add("");
                                    // Column key is block name plus item name, e.g. "MST_1" and
                                    // "MW_phys" give "MST_1MW_phys"; ServiceCallback finds columns
                                    // with exactly this concatenation.
                                    trendData.alName.Add(mwSub.Name + mwValue.Name);
                                    trendData.alFormat.Add(3);
    
                                    trendData.alUserVisibility.Add(bUserVisibility);
    
                                    trendData.ColEntry.alId.Add(iValueId.ToString());
                                    trendData.ColEntry.alColType.Add("skal");
                                    trendData.ColEntry.alFbNr.Add(iSub.ToString());
									trendData.ColEntry.alMmessGr.Add("");
                                    trendData.ColEntry.alVisibleUnit.Add(sUnitTextId);
                                    trendData.ColEntry.alStorageUnit.Add(sUnitTextId);
                                    trendData.ColEntry.alUnitString.Add("");
                                    trendData.ColEntry.alFormatDzp.Add("2");
                                    // Scale limits are read back from the last added elements so
                                    // they match the normalized range.
                                    trendData.ColEntry.alScaleMin.Add(trendData.alMinValue[trendData.alMinValue.Count - 1].ToString());
                                    trendData.ColEntry.alScaleMax.Add(trendData.alMaxValue[trendData.alMaxValue.Count - 1].ToString());
                                    trendData.ColEntry.alBlockNr.Add("");
                                    trendData.ColEntry.alTypeId.Add("");
                                    trendData.ColEntry.alTypeIdNr.Add("");
    
                                    // iColNr counts columns across all blocks, so each value menu
                                    // entry records its column.
                                    trendData.MenuEntry.alIndexOfCol.Add(iColNr);
                                    iColNr++;
    
                                    trendData.MenuEntry.alIsParent.Add(false);
                                    trendData.MenuEntry.alParentPosition.Add(iParentPosition);
                                    trendData.MenuEntry.alValueId.Add(iValueId.ToString());
                                    trendData.MenuEntry.alText.Add("");
                                    trendData.MenuEntry.alTextId.Add(sTextId);
                                    trendData.MenuEntry.alMstNr.Add(iSub.ToString());
                                    trendData.MenuEntry.alTypeNr.Add("");
                                    trendData.MenuEntry.alUserVisibility.Add(bUserVisibility);
                                    iValueId++;
                                }
                            }
                        }
                        else if (mwSub.Name.ToLower().StartsWith("ab"))
                        {
							// A block without items would have no first item to name the column,
							// so it is skipped.
							if(mwSub.Items.Count <= 0)
								continue;
							string sTextId = "";
							string sUnitTextId = "";
							string sUnit = "";
							double minValue = 0.0;
							double maxValue = 1.0;
							// ContentType selects 0..20 with unit string "mA", 0..1, or 0..100 for
							// any other type.
							switch (mwSub.ContentType)
							{
							case "Current":
								minValue = 0.0;
								maxValue = 20.0;
								sTextId = "18";
								sUnitTextId = "39";
								sUnit = "mA";
								break;
							case "Relais":
								minValue = 0.0;
								maxValue = 1.0;
								sTextId = "6075";
								sUnitTextId = "1100";
								break;
							default:
								minValue = 0.0;
								maxValue = 100.0;
								break;
							}

							// Only a dictionary hit whose label ends with the block's ItemNo
							// counts as visible here, e.g. label "Output 2" with ItemNo 2; a
							// visible block gets an empty name suffix, any other the ItemNo. The
							// menu entry is always added as visible.
							bool bUserVisibility = false;
							if (mwSub.Label != "")
							{
								ArrayList alFind = dictionary.Search(mwSub.Label, true, true);

								if (alFind.Count > 0)
								{
									sTextId = ((DictionaryEntry)alFind[0]).Key.ToString();
									bUserVisibility = mwSub.Label.EndsWith(mwSub.ItemNo.ToString());
								}
							}

							trendData.alMinValue.Add(minValue <= maxValue ? minValue: maxValue);
							trendData.alMaxValue.Add(minValue <= maxValue ? maxValue : minValue);

							trendData.alValueName.Add(sTextId);
							if(bUserVisibility) trendData.alValueNameNr.Add("");
							else trendData.alValueNameNr.Add(mwSub.ItemNo.ToString());
							trendData.alParentName.Add("6123");
							trendData.alParentNameNr.Add(iSub.ToString());
							trendData.alValueUnits.Add(sUnitTextId);
							trendData.alValueUnitStrings.Add(sUnit);
							// alName is block name plus first item name; the unit string is
							// prefilled here, unlike the "mst" columns.
							trendData.alName.Add(mwSub.Name + mwSub.Items[0].Name);
							trendData.alFormat.Add(3);
	
							trendData.ColEntry.alId.Add(iValueId.ToString());
							trendData.ColEntry.alColType.Add("skal");
							trendData.ColEntry.alFbNr.Add(iSub.ToString());
							trendData.ColEntry.alMmessGr.Add("");
							trendData.ColEntry.alVisibleUnit.Add(sUnitTextId);
							trendData.ColEntry.alStorageUnit.Add(sUnitTextId);
							trendData.ColEntry.alUnitString.Add(sUnit);
							trendData.ColEntry.alFormatDzp.Add("2");
							trendData.ColEntry.alScaleMin.Add(trendData.alMinValue[trendData.alMinValue.Count - 1].ToString());
							trendData.ColEntry.alScaleMax.Add(trendData.alMaxValue[trendData.alMaxValue.Count - 1].ToString());
							trendData.ColEntry.alBlockNr.Add("");
							trendData.ColEntry.alTypeId.Add("");
							trendData.ColEntry.alTypeIdNr.Add("");
	
							trendData.MenuEntry.alIsParent.Add(false);
							trendData.MenuEntry.alParentPosition.Add(iParentPosition);
							trendData.MenuEntry.alValueId.Add(iValueId.ToString());
							trendData.MenuEntry.alText.Add("");
							trendData.MenuEntry.alTextId.Add(sTextId);
							trendData.MenuEntry.alMstNr.Add(iSub.ToString());
							trendData.MenuEntry.alTypeNr.Add(mwSub.ItemNo.ToString());
							trendData.MenuEntry.alIndexOfCol.Add(iColNr);
							iColNr++;

							trendData.MenuEntry.alUserVisibility.Add(true);
							iValueId++;
                        }
                    }
                }
                else
                {
                    // Flat layout: one column per item, no parent menu entries, so menu and column
                    // indices match.
                    int iValueId = 1;

					int iColNr = 0;

                    ArrayList alDoubleValues = new ArrayList();
                    ArrayList alFormats = new ArrayList();
                    ArrayList alStatuses = new ArrayList();

                    // Each non-status item appends one entry to every parallel list, keeping all
                    // of them the same length.
                    for (int i = 0; i < mwList.Items.Count; ++i)
                    {
                        // Items whose ContentType is "status" (any case) get no column but still
                        // count in iNrOfMeasValues.
                        if (mwList.Items[i].ContentType != null && mwList.Items[i].ContentType.ToLower() == "status")
                            continue;

                        string sParameterOn = "";
                        string sTextId = "";
                        string sName = mwList.Items[i].Name;
                        alStatuses.Add(-1);

						double minValue = 0.0;
						double maxValue = 1.0;
						bool userVisibility = true;

                        // The item name selects the scale range and the column type string stored
                        // in ColEntry.alColType; cases that set no text id leave the column type
                        // "".
                        switch (sName)
                        {
							case "Current":
								minValue = 0.0;
								maxValue = 20.0;
								sTextId = "skal";
								break;
							case "MainCurrentValue_Value":
							case "SecondCurrent_Value_Value":
								minValue = 0.0;
								maxValue = 20.0;
								sTextId = "skal";
								break;
							case "Distance":
							case "Level":
                                if (devData.GetVariable("AdjustMinPhysical") != null)
								    minValue = devData.GetVariable("AdjustMinPhysical").ValueDbl;		
                                if (devData.GetVariable("AdjustMaxPhysical") != null)
								    maxValue = devData.GetVariable("AdjustMaxPhysical").ValueDbl;
								sTextId = "phys";
								break;
                            case "Level_PhysicalDistanceAndHeightValues_Value1":
                            case "Level_PhysicalDistanceAndHeightValues_Value2":
                                if (devData.GetVariable("Level_AdjustmentData_MinPhysicalValue") != null)
                                    minValue = devData.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl;
                                if (devData.GetVariable("Level_AdjustmentData_MaxPhysicalValue") != null)
                                    maxValue = devData.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl;
                                sTextId = "phys";
                                break;
                            case "Interface_PhysicalDistanceAndHeightValues_Value1":
                            case "Interface_PhysicalDistanceAndHeightValues_Value2":
                                if (devData.GetVariable("Interface_AdjustmentData_MinPhysicalValue") != null)
                                    minValue = devData.GetVariable("Interface_AdjustmentData_MinPhysicalValue").ValueDbl;
                                if (devData.GetVariable("Interface_AdjustmentData_MaxPhysicalValue") != null)
                                    maxValue = devData.GetVariable("Interface_AdjustmentData_MaxPhysicalValue").ValueDbl;
                                sTextId = "phys";
                                break;
                            case "PhysicalPressureAndHeightValues_Value1":
                            case "PhysicalPressureAndHeightValues_Value2":
                                if (devData.GetVariable("AdjustmentData_MinPhysicalValue") != null)
                                    minValue = devData.GetVariable("AdjustmentData_MinPhysicalValue").ValueDbl;
                                if (devData.GetVariable("AdjustmentData_MaxPhysicalValue") != null)
                                    maxValue = devData.GetVariable("AdjustmentData_MaxPhysicalValue").ValueDbl;
                                sTextId = "phys";
                                break;
							// Both variable pairs are read, and MinScaledValue/MaxScaledValue win
							// whenever they exist.
							case "Scaled":
                                if (devData.GetVariable("ScalingMin") != null)
                                    minValue = devData.GetVariable("ScalingMin").ValueDbl;
                                if (devData.GetVariable("ScalingMax") != null)
                                    maxValue = devData.GetVariable("ScalingMax").ValueDbl;
								if (devData.GetVariable("MinScaledValue") != null)
									minValue = devData.GetVariable("MinScaledValue").ValueDbl;
								if (devData.GetVariable("MaxScaledValue") != null)
									maxValue = devData.GetVariable("MaxScaledValue").ValueDbl;
								sTextId = "skal";
								break;
                            // These cases set only the range, so their column type stays "".
                            case "Level_ScaledValue_Value":
                                if (devData.GetVariable("Level_Scaling_MinScaledValue") != null)
                                    minValue = devData.GetVariable("Level_Scaling_MinScaledValue").ValueDbl;
                                if (devData.GetVariable("Level_Scaling_MaxScaledValue") != null)
                                    maxValue = devData.GetVariable("Level_Scaling_MaxScaledValue").ValueDbl;
                                break;
                            case "Interface_ScaledValue_Value":
                                if (devData.GetVariable("Interface_Scaling_MinScaledValue") != null)
                                    minValue = devData.GetVariable("Interface_Scaling_MinScaledValue").ValueDbl;
                                if (devData.GetVariable("Interface_Scaling_MaxScaledValue") != null)
                                    maxValue = devData.GetVariable("Interface_Scaling_MaxScaledValue").ValueDbl;
                                break;
                            case "ScaledValue_Value":
                                if (devData.GetVariable("Scaling_MinScaledValue") != null)
                                    minValue = devData.GetVariable("Scaling_MinScaledValue").ValueDbl;
                                if (devData.GetVariable("Scaling_MaxScaledValue") != null)
                                    maxValue = devData.GetVariable("Scaling_MaxScaledValue").ValueDbl;
                                break;
							// Percentage values keep min 0 and get max 100.
							case "Percent":
							case "LinPercent":
                            case "Level_ProportionalValueAndLinValues_Value1":
                            case "Level_ProportionalValueAndLinValues_Value2":
                            case "Interface_ProportionalValueAndLinValues_Value1":
                            case "Interface_ProportionalValueAndLinValues_Value2":
                            case "ProportionalValueAndLinValues_Value1":
                            case "ProportionalValueAndLinValues_Value2":
                                maxValue = 100.0;
								sTextId = "skal";
								break;
							case "RelayOut":
								minValue = 0.0;
								maxValue = 1.0;
								sTextId = "relais";
								break;
							// The column exists in the data but is marked as not visible to the
							// user.
							case "CountRateUnfiltered":
								sTextId = "skal";
								userVisibility = false;
								break;
							case "FlowValue_Value":
                                if (devData.GetVariable("FlowElementCharacteristic_FlowValueMin") != null)
                                    minValue = devData.GetVariable("FlowElementCharacteristic_FlowValueMin").ValueDbl;
                                if (devData.GetVariable("FlowElementCharacteristic_FlowValueMax") != null)
                                    maxValue = devData.GetVariable("FlowElementCharacteristic_FlowValueMax").ValueDbl;
								break;
							// Fixed range 400 to 1000 without reading any device variable.
							case "PmtVoltageActual":
								minValue = 400;
								maxValue = 1000;
								break;
							default:
                                sTextId = "skal";
                                break;
                        }

                        // The text key of the first dictionary match, or the raw label when none
                        // is found; ServiceCallback compares this stored value to detect a changed
                        // list.
                        ArrayList alTextKeys = dictionary.Search(mwList.Items[i].Label, true, true);
                        if (alTextKeys.Count > 0)
						    sParameterOn = ((DictionaryEntry)alTextKeys[0]).Key.ToString();
						else
							sParameterOn = mwList.Items[i].Label;
  
                        // Same min ≤ max normalization as in the block layout.
                        trendData.alMinValue.Add(minValue <= maxValue ? minValue: maxValue);
                        trendData.alMaxValue.Add(minValue <= maxValue ? maxValue : minValue);

                        trendData.alValueName.Add(sParameterOn);
                        trendData.alValueNameNr.Add("");
						
						// Parent and unit are left empty; ServiceCallback fills unit code, unit
						// string and format from the first dynamic values.
						trendData.alParentName.Add("");
						trendData.alParentNameNr.Add("");
						trendData.alValueUnits.Add("");
						trendData.alName.Add(mwList.Items[i].Name);
						trendData.alFormat.Add(3);

						trendData.alUserVisibility.Add(userVisibility);

                        trendData.ColEntry.alId.Add(iValueId.ToString());
                        trendData.ColEntry.alColType.Add(sTextId);
						// All flat columns use function block "1" and a default format of "3",
						// until a formatInfo attribute overrides it.
						trendData.ColEntry.alFbNr.Add("1");
						trendData.ColEntry.alMmessGr.Add("");
                        trendData.ColEntry.alVisibleUnit.Add("");
                        trendData.ColEntry.alStorageUnit.Add("");
                        trendData.ColEntry.alUnitString.Add("");
                        trendData.ColEntry.alFormatDzp.Add("3");
                        trendData.ColEntry.alScaleMin.Add(trendData.alMinValue[trendData.alMinValue.Count - 1].ToString());
                        trendData.ColEntry.alScaleMax.Add(trendData.alMaxValue[trendData.alMaxValue.Count - 1].ToString());
                        trendData.ColEntry.alBlockNr.Add("");
                        trendData.ColEntry.alTypeId.Add("");
                        trendData.ColEntry.alTypeIdNr.Add("");

                        trendData.MenuEntry.alIsParent.Add(false);
                        trendData.MenuEntry.alParentPosition.Add(-1);
                        trendData.MenuEntry.alValueId.Add(iValueId.ToString());
                        trendData.MenuEntry.alText.Add("");
                        trendData.MenuEntry.alTextId.Add(sParameterOn);
                        trendData.MenuEntry.alMstNr.Add("");
                        trendData.MenuEntry.alTypeNr.Add("");

						trendData.MenuEntry.alIndexOfCol.Add(iColNr);
						iColNr++;
						trendData.MenuEntry.alUserVisibility.Add(userVisibility);

                        iValueId++;
                    }

					// The full item count, status items included, which is the value
					// ServiceCallback compares with later lists.
					iNrOfMeasValues = mwList.Items.Count;
                }

                // bEmptyFile is set again so the first recorded row marks the file unsaved, and
                // listeners get the empty layout before any row.
                bNewTrend = true;
                bEmptyFile = true;
                newTrendDataDelegate(this, trendData);

                // The trend is pointed at "<serial>_Trend" in the temp folder, the same file
                // deleted above, and its header is written.
                trendFile.Filename = devData.GetVariable("Serialnumber").ValueStr + "_Trend";
                trendFile.Filepath = Path.GetTempPath();
                (trendFile as DtmTrendV1).CreateFileHeader();

                bLoadUnits = true;
			}
			catch(Exception ex)
			{
				string sException = ex.Message;
				mwList = null;
			}

			// The extension is appended only to a non-empty name.
			string sFilename = trendFile.Filename;
			if(sFilename != "") 
				sFilename = sFilename + TrendFileBase.DtmTrendExt;

			return sFilename;
		}

		/// <summary>
		/// Loads a trend file chosen by the user and returns its full path, or "" when the dialog
		/// is refused, cancelled, the extension is wrong or reading fails.
		/// </summary>
		public override string OpenFile()
		{
			// With private dialogs disabled, only a message is shown and no file is opened.
			if (context != null && dictionary != null && !context.PrivateDialogEnabled)
			{
				context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26") );
				return "";
			}

			// Same save prompt as in NewFile: Yes with an unsaved result starts OpenFile again,
			// Cancel returns "".
			if (!bFileSaved && context != null && context.DtmLicence == 1)
			{
				string sFile = "";
				
				DialogResult dResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("dev_sId_117"), dictionary.Text("35"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
				if (dResult == DialogResult.Yes)
				{
					sFile = SaveFileAs();
					if (sFile == "")
						return OpenFile();
				}
				else if (dResult == DialogResult.Cancel)
					return "";
			}

            string filename = "";

			// Set before the dialog, so it stays set even if the dialog is cancelled.
			bNewTrend = true;

			OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = String.Format("TrendFiles (*{0}) | *{0}", TrendFileBase.DtmTrendExt);
            // Names of files that do not exist are still accepted by the dialog; the extension
            // check and NewDataSet decide afterwards.
            openFileDialog.CheckFileExists = false;
            
            openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(openFileDialog_FileOk);

			// Only an OK result loads anything; otherwise "" is returned with the trend unchanged.
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (setCursorDelegate != null)
					setCursorDelegate(this, System.Windows.Forms.Cursors.WaitCursor);

				filename = openFileDialog.FileName;

                // Only the exact DtmTrendExt extension is accepted, compared case-sensitively;
                // anything else shows an info box and returns "".
                if (Path.GetExtension(filename) != TrendFileBase.DtmTrendExt)
                {
				    context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("111", Path.GetFileName(filename)) + "\n" + dictionary.Text("5302"));
                    filename = "";
                    return "";
                }

				string sFileName = Path.GetFileNameWithoutExtension(filename);
				// NewDataSet takes the folder with a trailing backslash and the name without
				// extension, e.g. "C:\Data\" and "run1".
				string sFilePath = Path.GetDirectoryName(filename) + "\\";

				// Reads the file and notifies listeners when reading worked.
				bool bRead = NewDataSet(sFilePath, sFileName);

				// Set after NewDataSet, which had cleared it, so a just-opened file counts as
				// saved; bRecordFile false keeps ServiceCallback's non-dynamic-values branch away
				// from it.
				bFileSaved = true;
                bRecordFile = false;
				
				if (!bRead)
					filename = "";

				if (setCursorDelegate != null)
					setCursorDelegate(this, System.Windows.Forms.Cursors.Default);
			}

			return filename;
		}

		/// <summary>
		/// Asks for a target file and saves the trend there; returns the chosen path, or "" when
		/// private dialogs are disabled or the dialog is cancelled.
		/// </summary>
		public override string SaveFileAs()
		{
            if (context != null && dictionary != null && !context.PrivateDialogEnabled)
            {
                context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));
                return "";
            }

			string filename = "";

			SaveFileDialog saveDialog = new SaveFileDialog();

			saveDialog.CheckPathExists = true;
			saveDialog.ValidateNames = true;
            // The overwrite question is asked by saveFileDialog_FileOk through the frame's
            // question box instead of the dialog's own prompt.
            saveDialog.OverwritePrompt = false;
            saveDialog.Filter = String.Format("TrendFiles (*{0}) | *{0}", TrendFileBase.DtmTrendExt);
            saveDialog.AddExtension = true;
            saveDialog.DefaultExt = TrendFileBase.DtmTrendExt;
            saveDialog.FileOk += new System.ComponentModel.CancelEventHandler(saveFileDialog_FileOk);

            TrendData td;
            trendFile.GetValue(out td);

		    // TrendStartTime is stored as an OLE Automation date value.
		    DateTime startTime = DateTime.FromOADate((td as DtmTrendData).deviceTrendInfo.TrendStartTime);

            // A name ending in "trend" (the temporary "<serial>_Trend" name) gets the proposal
            // serial, "_", then start time as four-digit year and two-digit month, day, hour,
            // minute and second; any other name is proposed unchanged.
            if (trendFile.Filename.ToLower().EndsWith("trend"))
            {
                saveDialog.FileName = td.trendSensorInfo.SerialNumber + "_" + startTime.Year.ToString("0000") + startTime.Month.ToString("00") + startTime.Day.ToString("00") + 
                    startTime.Hour.ToString("00") + startTime.Minute.ToString("00") + startTime.Second.ToString("00") + trendFile.Fileext;
             }
             else
                 saveDialog.FileName = trendFile.Filename + trendFile.Fileext;
          
			if (saveDialog.ShowDialog() == DialogResult.OK)
			{
                filename = saveDialog.FileName;
				string sFileName = Path.GetFileNameWithoutExtension(filename);
				string sFilePath = Path.GetDirectoryName(filename) + "\\";

                // bFileSaved takes the result of the save, and the chosen path is returned whether
                // or not saving succeeded.
                bFileSaved = trendFile.SaveFileAs(sFilePath, sFileName);
			}

			return filename;
		}


        /// <summary>
        /// Adds nothing to the base class behavior.
        /// </summary>
        public override bool GetTrendCurve(out TrendData trendData)
        {
            return base.GetTrendCurve(out trendData);
        }

		/// <summary>
		/// Opens, reads and closes the file; on a successful read with listeners present, it passes
		/// the file's data to them and marks it as a new, unsaved trend. Returns the read result,
		/// false whenever opening fails.
		/// </summary>
		public override bool NewDataSet(string sFilePath, string sFileName)
		{
			bool bReturn = false;
			bool bReadFile = false;

			// Reading is tried only when opening succeeded.
			bReturn = trendFile.OpenFile(sFilePath, sFileName);
			if (bReturn)
			{
                bReadFile = trendFile.ReadFile();
				trendFile.CloseFile();

				// Without listeners the flags stay unchanged even after a successful read.
				if (bReadFile && newTrendDataDelegate != null)
				{
					TrendData td;
					if (trendFile.GetValue(out td))
					    newTrendDataDelegate(this, td);

				    bNewTrend = true;
				    bFileSaved = false;
				}
			}

			return bReadFile;
		}

		#endregion


		#region ICommunicationCallback Member

		/// <summary>
		/// Handles communication results. Dynamic-value jobs add a sample row to the trend when
		/// recording and refresh units and displayed values; any other job type only checks, for
		/// the platform and device types tested there, whether the layout or units of a recording
		/// have changed.
		/// </summary>
		public override void ServiceCallback(string messageType, object messageData)
		{
			// messageData must be a string holding a serialized CommServiceResult.
			CommServiceResult serviceResult = CommServiceResult.DeSerialize((string)messageData);

			if (serviceResult.JobType == CommJob.JobTypes.dynamicValues.ToString())
			{
				// Dynamic values are ignored unless recording is on, the first upload is pending
				// or units must be loaded.
				if (bRecordOn || bFirstUpload || bLoadUnits)
				{
				    // Unit table used to turn unit strings into unit codes when a value has
				    // unitCode 0.
				    DtmLibrary.UnitList unitList = new DtmLibrary.UnitList(context.TypeData.UnitTableSelection);
			
                    if (serviceResult.SpecificData is CsrDynValues)
				    {
				        XmlElement dynValsNodes = (serviceResult.SpecificData as CsrDynValues).GetDynValues();
                        
                        ArrayList alDoubleValues = new ArrayList();

					    // Builds the layout when none exists; if NewFile failed or was cancelled,
					    // mwList stays null and the callback ends.
					    if (mwList == null)
						    NewFile();
					    if (mwList == null)
						    return;

					    TrendData td;
					    trendFile.GetValue(out td);

					    DtmTrendData trendData = td as DtmTrendData;

					    // One timestamp serves the whole row; its milliseconds are removed before
					    // AddData, e.g. 12:00:03.456 becomes 12:00:03.000.
					    DateTime dtNow = DateTime.Now;

					    // Block layout: values sit in child elements named after the block and
					    // then after the item.
					    if (mwList.Blocks != null)
					    {
						    alDoubleValues = new ArrayList(trendData.alName.Count);

						    ArrayList alStatuses = new ArrayList(trendData.alName.Count);

							// When recording, each column starts with value 0.0 and status 8192;
							// when not recording the lists stay empty, so the count test further
							// down adds no row.
							if (bRecordOn)
							{
								for (int i = 0; i < trendData.alName.Count; i++)
								{
									alDoubleValues.Add(0.0);
									alStatuses.Add(8192);
								}
							}

						    foreach (DtmLibrary.MvItemInfoList mvSub in mwList.Blocks)
						    {
							    // A block without a matching element in the dynamic values is
							    // skipped.
							    XmlElement dynValNodes = (XmlElement)dynValsNodes.SelectSingleNode(mvSub.Name);

							    if (dynValNodes != null)
							    {
								    int iMVSub = 0;
								    for (int i = 0; i < mvSub.Items.Count; i++)
								    {

									    DtmLibrary.MvItemInfoList mvItem = mvSub.Items[i];
									    string sName = mvItem.Name;

									    // The prefix test here is case-sensitive and reads only
									    // "MST" and "AB" blocks; "SB" blocks do nothing.
									    if (mvSub.Name.StartsWith("MST") || mvSub.Name.StartsWith("AB"))
									    {
										    XmlElement selNode = (XmlElement)dynValNodes.SelectSingleNode(sName);
										    if (selNode != null)
										    {
											    // A status item carries the status for the value
											    // columns of its block.
											    if (sName.ToLower().EndsWith("status"))
											    {
                                                    if (bRecordOn)
                                                    {
                                                        int newStatus = DtmLibrary.DtmMethodsBase.IntParse(selNode.GetAttribute("valueStr"));
                                                        // The block status replaces only a column status
                                                        // that is still 8192 or 0, so a non-zero status from
                                                        // a value's own "status" attribute is kept.
                                                        if (mvSub.Name.StartsWith("MST"))
                                                        {
													        int n = -1;
													        n = trendData.alName.IndexOf(mvSub.Name + "MW_phys");
													        if (n > -1) if ((int)alStatuses[n] == 8192 || (int)alStatuses[n] == 0)
                                                                        alStatuses[n] = newStatus;
													        n = trendData.alName.IndexOf(mvSub.Name + "MW_proz");
													        if (n > -1) if ((int)alStatuses[n] == 8192 || (int)alStatuses[n] == 0)
                                                                alStatuses[n] = newStatus;
													        n = trendData.alName.IndexOf(mvSub.Name + "MW_linproz");
													        if (n > -1) if ((int)alStatuses[n] == 8192 || (int)alStatuses[n] == 0)
                                                                        alStatuses[n] = newStatus;
													        n = trendData.alName.IndexOf(mvSub.Name + "MW_skal");
													        if (n > -1) if ((int)alStatuses[n] == 8192 || (int)alStatuses[n] == 0)
                                                                        alStatuses[n] = newStatus;
                                                        }
                                                        else
                                                        {
													        // For "AB" blocks the status goes to the "MW_schalt"
													        // column, or to "MW_phys" when no such column
													        // exists.
													        int n = -1;
													        n = trendData.alName.IndexOf(mvSub.Name + "MW_schalt");
													        if( n == -1)
                                                                n = trendData.alName.IndexOf(mvSub.Name + "MW_phys");
                                                           
                                                            if (n > -1) if ((int)alStatuses[n] == 8192 || (int)alStatuses[n] == 0)
                                                                        alStatuses[n] = newStatus;
                                                        }
                                                    }
											    }
											    else
											    {
												    // Column found by block name plus item name, the key
												    // built in NewFile.
												    int n = trendData.alName.IndexOf(mvSub.Name + sName);
												    if (n > -1)
												    {
                                                        if (bRecordOn)
                                                        {
														    alDoubleValues[n] = DtmLibrary.DtmMethodsBase.DoubleParse(selNode.GetAttribute("valueStr"));

													        string sStatus = selNode.GetAttribute("status");
													        if (sStatus != "")
														        alStatuses[n] = DtmLibrary.DtmMethodsBase.IntParse(selNode.GetAttribute("status"));
                                                        }

                                                        // Units and formats are only taken for a new trend
                                                        // or when units are pending, and only while the
                                                        // column has no unit yet, so the first unit received
                                                        // stays.
                                                        if (bNewTrend || bLoadUnits)
													    {
														    string sUnitCode = selNode.GetAttribute("unitCode");
														    int iUnitCode = DtmLibrary.DtmMethodsBase.IntParse(sUnitCode);
                                                            if (iUnitCode == 0)
                                                            {
                                                                string sUnitStr = selNode.GetAttribute("unitStr");
                                                                iUnitCode = unitList.UnitNo(sUnitStr);
                                                            }
 
                                                            // A unit code of 0, even after the lookup by unit
                                                            // string, stores the unit string itself; visible and
                                                            // storage unit then get "0".
                                                            if (trendData.alValueUnits[n].ToString() == "")
                                                            {
                                                                if (iUnitCode != 0)
														            trendData.alValueUnits[n] = iUnitCode.ToString();
                                                                else
                                                                    trendData.alValueUnits[n] = selNode.GetAttribute("unitStr");

                                                                trendData.ColEntry.alVisibleUnit[n] = iUnitCode.ToString();
                                                                trendData.ColEntry.alStorageUnit[n] = iUnitCode.ToString();
														        trendData.ColEntry.alUnitString[n] = selNode.GetAttribute("unitStr");

														        string sFormat = selNode.GetAttribute("formatInfo");
														        trendData.ColEntry.alFormatDzp[n] = sFormat;
														        trendData.alFormat[n] = DtmLibrary.DtmMethodsBase.IntParse(sFormat);
                                                            }
													    }
												    }
											    }

											    // Displayed value and unit text are updated whether
											    // or not recording is on.
											    mvItem.ValueText = selNode.GetAttribute("valueStr");
											    mvItem.UnitText = selNode.GetAttribute("unitStr");
										    }
										    else
										    {
											    // A missing item clears its texts and ends reading
											    // of this block, so later items of the block keep
											    // their old texts.
											    mvItem.ValueText = "";
											    mvItem.UnitText = "";
											    break;
										    }
									    }
									    else if (mvSub.Name.StartsWith("SB"))
									    { }
								    }
							    }
						    }

						    // A row is only added while recording and when both lists hold one
						    // entry per column.
						    if (alDoubleValues.Count == alStatuses.Count && alDoubleValues.Count == trendData.alValueName.Count && bRecordOn)
						    {
						        // After appending, the min/max data is updated, the first row of a
						        // new trend marks the file unsaved, listeners are told, and the
						        // row is written to the file before the size check.
						        dtNow = dtNow.AddMilliseconds(-dtNow.Millisecond);

							    trendData.AddData(dtNow, (double[])alDoubleValues.ToArray(typeof(double)), (int[])alStatuses.ToArray(typeof(int)));
							    trendData.addLastValueToMinMaxValue();
							    
							    // Only the first row after NewFile clears bFileSaved; a file saved
							    // through NewFile(path) starts with bEmptyFile false.
							    if (bEmptyFile)
							        bFileSaved = false;
                                
                                bEmptyFile = false;
							    newTrendDataDelegate(this, trendData);

							    bNewTrend = false;

                                (trendFile as DtmTrendV1).AddNewData();

                                CheckMaxFileSize();
						    }
					    }
					    else
					    {
						    // For the platform, measuring type and family tested here, the
						    // measured-value list is requested again on every callback, so layout
						    // changes in the device are detected.
						    DtmLibrary.ZalvarenSubDeviceId attribute2 = new DtmLibrary.ZalvarenSubDeviceId(context.DeviceTypeId);
						    if (context.Plattform == "P3" || attribute2.MeasType == DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.Met6xx || attribute2.FamilyName == "DISG1")
						    {
							    DtmLibrary.DtmMethodsBase cDtmMethods = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

							    InstanceVariables offlineDevData = host.GetOnlineDeviceData();
			
							    mwList = (DtmLibrary.MvItemInfoList)cDtmMethods.InvokeFunction("MeasValueTrendList",
								    new DtmLibrary.DtmMethodArgument(offlineDevData, context, dictionary, 0, parList), "");

							    // Capacity only; entries exist only after the preset loop below.
							    alDoubleValues = new ArrayList(trendData.alName.Count);
							    ArrayList alStatuses = new ArrayList(trendData.alName.Count);
							    String textId1 = "";
							    String textId2 = "";
							    String textId3 = "";
							    bool ok = true;

							    // When recording, each column starts with value 0.0 and status 1.
							    if (bRecordOn)
							    {
								    for (int i = 0; i < trendData.alName.Count; i++)
								    {
									    alDoubleValues.Add(0.0);
									    alStatuses.Add(1);
								    }
							    }
							    
                                // A changed item count records the new count, calls the NewFile
                                // overload taking a bool and ends without a row.
                                if (iNrOfMeasValues != mwList.Items.Count)
                                {
                                    iNrOfMeasValues = mwList.Items.Count;
                                    NewFile(true);
                                    return;
                                }
                                
                                for (int i = 0; i < mwList.Items.Count; i++)
							    {
								    DtmLibrary.MvItemInfoList mvItem = mwList.Items[i];
								    string sName = mvItem.Name;
								    // Values are looked up as DynVal elements whose name attribute
								    // equals the item name.
								    XmlElement selNode = (XmlElement)dynValsNodes.SelectSingleNode("DynVal[@name=\"" + sName + "\"]");

								    if (selNode != null)
								    {
									    string valueStr = selNode.GetAttribute("valueStr");
									    string unitStr = selNode.GetAttribute("unitStr");
									    string status = selNode.GetAttribute("status");
									    
                                        // A status other than "3" (an empty or missing one
                                        // included) drops the whole row; for the family tested
                                        // here only status "128" drops it.
                                        if (status != "3") if (!(attribute2.FamilyName=="DISG1") || status == "128") ok = false;
                                        // State items fill the three text ids passed with the row
                                        // instead of a column; both of the first two names write
                                        // textId1.
                                        if (sName.ToLower().EndsWith("devicestate"))
										    textId1 = (valueStr != "" ? valueStr : "");
									    else if (sName.ToLower().EndsWith("zalvarenstate"))
										    textId1 = (valueStr != "" ? valueStr : "");
									    else if (sName.ToLower().EndsWith("detailedstate"))
										    textId3 = (valueStr != "" ? valueStr : "");
									    else if (sName.ToLower().EndsWith("namurstate"))
										    textId2 = (valueStr != "" ? valueStr : "");
									    else
									    {
										    // A named item without a column means the layout is
										    // outdated, so the trend is rebuilt and the callback
										    // ends.
										    int index = trendData.alName.IndexOf(sName);
										    if (index > -1)
										    {
											    ArrayList alFind = dictionary.Search(mvItem.Label, true, true);

											    string textID = mvItem.Label;

											    if (alFind.Count > 0)
												    textID = ((DictionaryEntry)alFind[0]).Key.ToString();

											    // The stored text id is compared with the item's
											    // current label key; any difference rebuilds the
											    // trend.
											    string currentTextId = (string)trendData.alValueName[index];

											    if (currentTextId != textID)
											    {
												    NewFile(true);
												    return;
											    }

                                                if (bRecordOn)
                                                {
											        alDoubleValues[index] = DtmLibrary.DtmMethodsBase.DoubleParse(valueStr);

                                                    // A status reference takes the status from the value
                                                    // of another DynVal element.
                                                    string sReferencedVariable = selNode.GetAttribute("statusReference");

											        if (sReferencedVariable != "")
											        {
												        XmlElement refNode = (XmlElement)dynValsNodes.SelectSingleNode("DynVal[@name=\"" + sReferencedVariable + "\"]");
                                                        
												        if(refNode != null)
                                                        if (refNode.GetAttribute("valueStr") != "")
												        {
                                                            alStatuses[index] = DtmLibrary.DtmMethodsBase.IntParse(refNode.GetAttribute("valueStr"));

                                                            // When the function set is of the P3Functions type,
                                                            // "PB" and "FF" bus types convert the referenced
                                                            // value before it is parsed.
                                                            DtmLibrary.P3Functions cFunctions = cDtmMethods as DtmLibrary.P3Functions;
                                            
                                                            if (cFunctions != null)
                                                            {
                                                                if (refNode.GetAttribute("busType") == "PB")
                                                                    alStatuses[index] = DtmLibrary.DtmMethodsBase.IntParse(
                                                                        cFunctions.PaOutStatusToVvoStatus(refNode.GetAttribute("valueStr")));

                                                                if (refNode.GetAttribute("busType") == "FF")
                                                                    alStatuses[index] = DtmLibrary.DtmMethodsBase.IntParse(cFunctions.FfOutStatusToVvoStatus(refNode.GetAttribute("valueStr")));

                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A missing or empty referenced value gives 524288
                                                            // when online and 32768 otherwise.
                                                            if (context.ConnectionState == DtmContext.ConnectionStates.Online)
                                                                alStatuses[index] = 524288;
                                                            else
                                                                alStatuses[index] = 32768;
                                                        }
											        }
											        else
											        {
												        // Without a reference, the value's own status is
												        // used: "3" gives 0, any other non-empty status
												        // gives 524288 online or 32768 otherwise, and an
												        // empty one keeps the preset 1.
												        string cStatus = selNode.GetAttribute("status");
												        if (cStatus != "")
												        {
                                                            int sta = DtmLibrary.DtmMethodsBase.IntParse(cStatus);
                                                            if (sta != 3)
                                                            {
                                                                if (context.ConnectionState == DtmContext.ConnectionStates.Online)
                                                                    alStatuses[index] = 524288;
                                                                else
                                                                    alStatuses[index] = 32768;
                                                            }
                                                            else
                                                                alStatuses[index] = 0;
												        }

										                // Simulation 1 ORs bit value 8 into the status, e.g.
										                // 0 becomes 8 and 524288 becomes 524296.
										                int iSimulation = DtmLibrary.DtmMethodsBase.IntParse(selNode.GetAttribute("simulation"));

                                                        if (iSimulation == 1)
										                    alStatuses[index] = (int)alStatuses[index] | 8;
											        }
											    }

											    // In this path units are refreshed on every
											    // callback, not only for a new trend.
											    string sUnitCode = selNode.GetAttribute("unitCode");
											    int iUnitCode = DtmLibrary.DtmMethodsBase.IntParse(sUnitCode);
                                                if (iUnitCode == 0)
                                                {
                                                    string sUnitStr = selNode.GetAttribute("unitStr");
                                                    iUnitCode = unitList.UnitNo(sUnitStr);
                                                }
										        trendData.ColEntry.alVisibleUnit[index] = iUnitCode.ToString();
										        trendData.ColEntry.alStorageUnit[index] = iUnitCode.ToString();

											    // The unit code is stored only when the device's
											    // unit string equals the table string for that code;
											    // otherwise the device string is stored.
											    string sUnit = unitList.Unit(iUnitCode);
											    if(unitStr==sUnit)
												    trendData.alValueUnits[index] = iUnitCode.ToString();
											    else
												    trendData.alValueUnits[index] = unitStr;

										        trendData.ColEntry.alUnitString[index] = unitStr;

										        // Without formatInfo the decimals are counted after
										        // the last '.' or ',', e.g. "12.345" gives "3", "7"
										        // gives "0", and "1,234.5" gives "1".
										        string sFormat = selNode.GetAttribute("formatInfo");

											    if (sFormat == "")
											    {
												    string[] part = valueStr.Split(new Char[] {'.', ','});
												    if (part.Length > 1)
													    sFormat = part[part.Length-1].Length.ToString();
												    else
													    sFormat = "0";
											    }
											    trendData.ColEntry.alFormatDzp[index] = sFormat;
											    trendData.alFormat[index] = DtmLibrary.DtmMethodsBase.IntParse(sFormat);
										    }
                                            else
                                            {
                                                NewFile(true);
                                                return;
                                            }
									    }

									    mvItem.ValueText = valueStr;
									    mvItem.UnitText = unitStr;
								    }
								    else
								    {
									    mvItem.ValueText = "";
									    mvItem.UnitText = "";
								    }
							    }

                                // The row needs no dropping status and one value per column;
                                // exceptions from AddData are swallowed and the remaining steps
                                // still run.
                                if (ok && alDoubleValues.Count == trendData.alValueName.Count)
							    {
								    dtNow = dtNow.AddMilliseconds(-dtNow.Millisecond);
								    // The three text ids from the state items are passed along
								    // with the values and statuses.
								    try
								    {
									    trendData.AddData(dtNow, (double[])alDoubleValues.ToArray(typeof(double)), (int[])alStatuses.ToArray(typeof(int)), textId1, textId2, textId3);
								    }
								    catch(Exception ex)
								    {
									    string m = ex.Message;
								    }
                                    trendData.addLastValueToMinMaxValue();
								
                                    if (bEmptyFile)
                                        bFileSaved = false;
                                
                                    bEmptyFile = false;
								    newTrendDataDelegate(this, trendData);

								    bNewTrend = false;

                                    (trendFile as DtmTrendV1).AddNewData();
                                    CheckMaxFileSize();
							    }
						    }
						    else
						    {
							    // Other devices: one status k for the whole row instead of one per
							    // column.
							    int k = 0;
							    alDoubleValues = new ArrayList(trendData.alName.Count);

							    if (bRecordOn)
							    {
								    for (int i = 0; i < trendData.alName.Count; i++)
								    {
									    alDoubleValues.Add(0.0);
								    }
							    }

							    for (int i = 0; i < mwList.Items.Count; i++)
							    {
								    DtmLibrary.MvItemInfoList mvItem = mwList.Items[i];
								    string sName = mvItem.Name;

								    XmlElement selNode = (XmlElement)dynValsNodes.SelectSingleNode("DynVal[@name=\"" + sName + "\"]");

								    if (selNode != null)
								    {
									    // The value comes from the valueStrFm attribute, except
									    // for unit "ft" where valueStr is used below.
									    string valueStr = selNode.GetAttribute("valueStrFm");
									    string unitStr = selNode.GetAttribute("unitStr");

									    // The device-state item sets k: its parsed value, or 128
									    // online and 32768 otherwise when empty; without recording
									    // k stays 0.
									    if (sName.ToLower().EndsWith("devicestate"))
									    {
                                            if (bRecordOn)
                                            {
                                                string stat = selNode.GetAttribute("valueStr");
                                                if (stat != "")
                                                    k = DtmLibrary.DtmMethodsBase.IntParse(stat);
                                                else
                                                {
                                                    if (context.ConnectionState == DtmContext.ConnectionStates.Online)
                                                        k = 128;
                                                    else
                                                        k = 32768;
                                                }
                                            }
									    }
									    else
									    {
										    int index = trendData.alName.IndexOf(sName);
										    if (index > -1)
										    {
                                                if (bRecordOn)
                                                {
                                                    // The unit comparison ignores case, so "FT" also
                                                    // switches to valueStr.
                                                    if (unitStr.ToLower() == "ft")
                                                        valueStr = selNode.GetAttribute("valueStr");
											        alDoubleValues[index] = DtmLibrary.DtmMethodsBase.DoubleParse(valueStr);
                                                }

                                                // Units and formats are written only for a new trend
                                                // or when units are pending, overwriting any earlier
                                                // unit.
                                                if (bNewTrend || bLoadUnits)
                                                {
											        string sUnitCode = selNode.GetAttribute("unitCode");
											        int iUnitCode = DtmLibrary.DtmMethodsBase.IntParse(sUnitCode);
                                                    if (iUnitCode == 0)
                                                    {
                                                        string sUnitStr = selNode.GetAttribute("unitStr");
                                                        iUnitCode = unitList.UnitNo(sUnitStr);
                                                    }

											        trendData.ColEntry.alVisibleUnit[index] = iUnitCode.ToString();
											        // A unit code of 0 stores the unit string; visible
											        // and storage unit still get the code text.
											        if (iUnitCode != 0)
												        trendData.alValueUnits[index] = iUnitCode.ToString();
                                                    else
                                                        trendData.alValueUnits[index] = selNode.GetAttribute("unitStr");
											        trendData.ColEntry.alStorageUnit[index] = iUnitCode.ToString();

										            trendData.ColEntry.alUnitString[index] = selNode.GetAttribute("unitStr");

                                                    string sFormat = selNode.GetAttribute("formatInfo");
											        trendData.ColEntry.alFormatDzp[index] = sFormat;
											        trendData.alFormat[index] = DtmLibrary.DtmMethodsBase.IntParse(sFormat);
										        }
                                            }
									    }

									    mvItem.ValueText = valueStr;
									    mvItem.UnitText = unitStr;
								    }
								    else
								    {
									    mvItem.ValueText = "";
									    mvItem.UnitText = "";
								    }
							    }

							    // No status test here: any row with one value per column is added.
							    if (alDoubleValues.Count == trendData.alValueName.Count)
							    {
								    dtNow = dtNow.AddMilliseconds(-dtNow.Millisecond);
								    trendData.AddData(dtNow, (double[])alDoubleValues.ToArray(typeof(double)), k);
								    trendData.addLastValueToMinMaxValue();
								
                                    if (bEmptyFile)
                                        bFileSaved = false;
                                
                                    bEmptyFile = false;
								    newTrendDataDelegate(this, trendData);
								    bNewTrend = false;
                                
                                    (trendFile as DtmTrendV1).AddNewData();
                                    CheckMaxFileSize();
							    }
						    }
					    }

					    // When no row was added for a new trend, it is still written to the file.
					    if (bNewTrend)
					        (trendFile as DtmTrendV1).AddNewData();
    
					    // The single extra notification that delivers the units loaded on this
					    // pass.
					    if (bLoadUnits)
					        newTrendDataDelegate(this, trendData);

					    bLoadUnits = false;
				    }
			    }
			    else
			    {
				    // Non-dynamic jobs: only the platform and measuring-type checks apply here,
				    // and only while the current trend is a recording.
				    DtmLibrary.ZalvarenSubDeviceId attribute2 = new DtmLibrary.ZalvarenSubDeviceId(context.DeviceTypeId);
				    if (context.Plattform == "P3" || attribute2.MeasType == DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
					    if (IsRecordFile)
					    {
						    DtmLibrary.DtmMethodsBase cDtmMethods = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(
							    context.FunctionNameSpace);

						    InstanceVariables offlineDevData = host.GetOnlineDeviceData();

						    mwList = (DtmLibrary.MvItemInfoList)cDtmMethods.InvokeFunction("MeasValueTrendList",
							    new DtmLibrary.DtmMethodArgument(offlineDevData, context, dictionary, 0, parList), "");

                            // A changed item count rebuilds the trend and skips the unit
                            // comparison.
                            if (iNrOfMeasValues != mwList.Items.Count)
                            {
                                iNrOfMeasValues = mwList.Items.Count;
                                NewFile(true);
                            }
						    else if (serviceResult.SpecificData is CsrDynValues)
						    {
						        // Only results carrying dynamic values are compared with the
						        // layout.
						        XmlElement dynValsNodes = (serviceResult.SpecificData as CsrDynValues).GetDynValues();
                        
							    // Set when any column's unit changes, so listeners are notified
							    // once after the loop.
							    bool bDataChanged = false;

			                    TrendData td;
                                bool bSuccess = trendFile.GetValue(out td);

							    DtmTrendData trendData = td as DtmTrendData;

							    DtmLibrary.UnitList unitList = new DtmLibrary.UnitList(context.TypeData.UnitTableSelection);
							    for (int i = 0; i < mwList.Items.Count; i++)
							    {
								    DtmLibrary.MvItemInfoList mvItem = mwList.Items[i];
								    string sName = mvItem.Name;

								    XmlElement selNode = (XmlElement)dynValsNodes.SelectSingleNode("DynVal[@name=\"" + sName + "\"]");

								    if (selNode != null)
								    {
									    string unitStr = selNode.GetAttribute("unitStr");

									    // Items without a column are skipped here, unlike the
									    // dynamic-values path, which rebuilds the trend.
									    int index = trendData.alName.IndexOf(sName);
									    if (index > -1)
									    {
										    ArrayList alFind = dictionary.Search(mvItem.Label, true, true);

										    string textID = mvItem.Label;
                                            if (alFind.Count > 0)
												textID = ((DictionaryEntry)alFind[0]).Key.ToString();

										    string currentTextId = trendData.alValueName[index].ToString();

										    // Label keys are compared case-insensitively here; any
										    // difference rebuilds the trend and ends the callback.
										    if (string.Compare(currentTextId, textID, true) != 0)
										    {
											    NewFile(true);
											    return;
										    }

										    // Unit strings are compared case-insensitively; only a
										    // difference rewrites unit code, unit string and
										    // format of the column.
										    string tmpStr = trendData.ColEntry.alUnitString[index].ToString();

										    if (string.Compare(tmpStr, unitStr, true) != 0)
										    {
											    string sUnitCode = selNode.GetAttribute("unitCode");
											    int iUnitCode = DtmLibrary.DtmMethodsBase.IntParse(sUnitCode);
                                                if (iUnitCode == 0)
                                                {
                                                    string sUnitStr = selNode.GetAttribute("unitStr");
                                                    iUnitCode = unitList.UnitNo(sUnitStr);
                                                }
												trendData.ColEntry.alVisibleUnit[index] = iUnitCode.ToString();
												trendData.ColEntry.alStorageUnit[index] = iUnitCode.ToString();

												string sUnit = unitList.Unit(iUnitCode);
												if(unitStr==sUnit)
													trendData.alValueUnits[index] = iUnitCode.ToString();
												else
													trendData.alValueUnits[index] = unitStr;

										        trendData.ColEntry.alUnitString[index] = unitStr;

										        string sFormat = selNode.GetAttribute("formatInfo");
											    trendData.ColEntry.alFormatDzp[index] = sFormat;
											    trendData.alFormat[index] = DtmLibrary.DtmMethodsBase.IntParse(sFormat);

											    bDataChanged = true;
										    }

									    }
								    }
							    }

							    // One notification for all unit changes of this result.
							    if (bDataChanged)
								    newTrendDataDelegate(this, trendData);
						    }
					    }
			    }
			}
		}

		#endregion


		#region Propertys

		/// <summary>
		/// Starts or stops recording and tells the host with "UpdateDtmTrendRecord" and the new
		/// value as text.
		/// </summary>
		public bool RecordOn
		{
			get { return bRecordOn; }

			set 
			{
				// Stored before the try block, so a failure further down still leaves the new
				// value in place.
				bRecordOn = value;
                
                try
                {
                    // Stopping appends a closing row of zeros with 1000 as the third AddData
                    // argument, one second after the last sample, or after now for an empty trend.
                    if (!bRecordOn)
                    {
                        TrendData data;
                        bool bSuccess = trendFile.GetValue(out data);
                        DateTime lastLine = DateTime.Now;

                        // The timestamp of the last sample, or the current time when the trend is
                        // empty.
                        if (data != null && data.GetLength() > 0)
                            lastLine = data.GetXVal(data.GetLength() - 1);

                        // Milliseconds are removed before adding a second, e.g. 10:00:05.300
                        // becomes 10:00:06.000.
                        lastLine = lastLine.AddMilliseconds(-lastLine.Millisecond);
                        lastLine = lastLine.AddSeconds(1);

                        if(bSuccess && data != null)
                            data.AddData(lastLine, new double[data.alValueName.Count], 1000);
                    }
                    else
                    {
                        // Starting marks the trend as a recording and asks the host to update
                        // dynamic variables, so values start arriving.
                        bRecordFile = true;
                        host.DoActions("UpdateDynamicVariables", "");
                    }

                    host.DoActions("UpdateDtmTrendRecord", bRecordOn.ToString());
                }
                catch(Exception ex)
                {
                    // Exceptions, such as one from a host that was never set, are written to Trace
                    // and Debug and not rethrown.
                    Trace.WriteLine("RecordOn set Error: " + ex.Message, "DtmTrendManager");
                    Debug.WriteLine("RecordOn set " + ex.StackTrace, "DtmTrendManager");
                }
			} 
		}

        /// <summary>
        /// Read by CheckMaxFileSize to choose between stopping the recording and raising
        /// MaximumFileSizeReached.
        /// </summary>
        public bool ServiceRecordActive
        {
            get { return bServiceRecordActive; }
            set { bServiceRecordActive = value; }
        }

		/// <summary>
		/// True only for trends created here for recording; cleared when a file was opened.
		/// </summary>
		public bool IsRecordFile
		{
			get { return (bRecordFile); } 
		}

		#endregion


		#region Eventhandling

		/// <summary>
		/// The first call creates the trend; every call then copies the device tag into the trend
		/// header.
		/// </summary>
		public void OnParameterChanged()
		{
			if(bFirstUpload)
			{
				bFirstUpload = false;
				NewFile();
			}

		    // DeviceTag is read on every call, before the trend type check.
		    string tag = devData.GetVariable("DeviceTag").ValueStr;

        	if (trendFile is DtmTrendV1)
			{
			    TrendData td;
                trendFile.GetValue(out td);

		        DtmTrendData trendData = td as DtmTrendData;

				// The header is rewritten only when the tag differs from the stored one.
				if (trendData.trendSensorInfo.Tag != tag)
				{
				    trendData.trendSensorInfo.Tag = tag;

                    (trendFile as DtmTrendV1).RefreshFileHeader();
				}
            }
		}

        /// <summary>
        /// FileOk check for SaveFileAs: an empty name or a No answer cancels, which keeps the
        /// dialog open.
        /// </summary>
        private void saveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is SaveFileDialog)
            {
                SaveFileDialog s = sender as SaveFileDialog;

                string filePath = s.FileName;

                // An empty file name never reaches SaveFileAs.
                if (filePath == "")
                    e.Cancel = true;
                else
                {
                    // Only existing files trigger the overwrite question, since the dialog's own
                    // prompt is turned off.
                    if (File.Exists(filePath))
                    {
                        DialogResult result = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("dev_sId_120", filePath), MessageBoxButtons.YesNo);
                        if (result == DialogResult.No)
                            e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Called after each row written to the file; compares the file length with the limit from
        /// the start options.
        /// </summary>
        private void CheckMaxFileSize()
        {
			// The limit is in mebibytes: the cast to long binds before the shift, and << 20
			// multiplies by 1,048,576, e.g. 10 gives 10,485,760 bytes.
			if (trendFile.FileLength > (long)context.SpecificFunctionContext.StartOptions.MaxFileSizeMeasValues << 20)
            {
                // Without service recording, recording stops, which also appends the closing row,
                // and the user gets an info box.
                if (!ServiceRecordActive)
                {
                    RecordOn = false;
                    context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("dev_sId_150410_155449"));
                }
                else
                {
                    // With service recording, only subscribers are told and recording goes on, so
                    // the file keeps growing.
                    if (maxFileSizeEvent != null)
                        maxFileSizeEvent(this);
                }
            }
        }
		#endregion
	}
}
