/*
 * Refreshes the measured-value display from an XML value list, loads the display layout from the
 * device functions, hands service-record files to external programs, and sets up the toolbar and
 * startup state of the view. populateMvList fetches the item layout into mvDisplay.MvList, and
 * only does so in synchronized mode. updateMv later fills each item's value and unit text from the
 * mvList XML field and derives the device status text and namurStatusId. Both methods build their
 * arguments from the shared devData, context, dictionary and paramList fields. addFdtAxInit runs
 * the startup steps in a fixed order and returns whatever initialize() returns.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	#region Using directives

	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Resources;
	using System.Xml;
	using System.Windows.Forms;

	using ZALVAREN.EddDtmSuite.Runtime;
	using ZALVAREN.EddDtmSuite.Runtime.Variables;
	using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
	using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
	using ZALVAREN.EddDtmSuite.Runtime.GUI;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

	#endregion

	public partial class MainView : FdtControls.FdtControlBase, IHostInterface
	{

		private void prepareReadyToClose()
		{
			// A pending release request ends the view at once through finalRelease; otherwise the
			// state becomes sendingCloseRequest and a close request is sent. In both branches the
			// state is assigned before the call is made.
			if(prepareToReleaseRequest)
			{
				state = GuiStates.released;
				finalRelease();
			}
			else
			{
				state = GuiStates.sendingCloseRequest;
				closeUIRequest();
			}
		}


		#region Communication with subGUI

		/// <summary>
		/// Update values of the measured value display
		/// </summary>
		private void updateMv()
		{
			// One argument bundle is built per refresh and shared by every item's data function
			// and by the status icon lookups below.
			DtmMethodArgument mArgs = new DtmMethodArgument(devData, context, dictionary, 0, paramList);
			XmlElement valueElement;
			XmlElement subList;
			XmlElement statusElement;
			string parameterName;
			DtmMethodsBase methods;

			// CommError is cleared first; it is set again further down, from the commError
			// attribute or to true when there is no list.
			mvDisplay.CommError = false;

			// The function set is resolved from the context's namespace and is used here only to
			// map raw status values to icon indexes.
			methods = DtmMethodsBase.GetFunctionsByNamespace (context.FunctionNameSpace);
			if (mvList != null)
			{
				// There are two layouts. With blocks, each block reads from a child element of
				// mvList named after the block. Without blocks, the items are flat DynVal elements
				// that are selected by their name attribute.
				if(mvDisplay.MvList.Blocks != null)
				{
					foreach (MvItemInfoList block in  mvDisplay.MvList.Blocks)
					{
						// When a block has no matching child element, the loop is skipped and the
						// items of that block keep their previous texts.
						subList = (XmlElement)mvList.SelectSingleNode(block.Name);
						if(subList != null)
						{
							for(int i=0; i < block.Items.Count ; i++)
							{
								MvItemInfo iteminfo = block.Items[i];
								// A data function, when present, supplies the value instead of the
								// XML lookup. A null result, or a result that is not a
								// DynamicValueParameter, leaves the item's texts unchanged.
								if(iteminfo.DataFunction != null)
								{
									DynamicValueParameter dv = iteminfo.DataFunction(mvList,iteminfo.Name,mArgs) as DynamicValueParameter;
									if(dv != null)
									{
										iteminfo.ValueText = dv.ValueText;
										iteminfo.UnitText = dv.UnitText; 
									}
								}
								else
								{
									parameterName = iteminfo.Name;

									// Inside a block, the item's element is the child element
									// whose tag equals the item name.
									valueElement = (XmlElement)subList.SelectSingleNode(parameterName);
									if(valueElement != null)
									{
										iteminfo.ValueText = valueElement.GetAttribute ("valueStrFm");
										iteminfo.UnitText = valueElement.GetAttribute ("unitStr");
									}
									else
									{
										// An item without an element shows "---" and an empty
										// unit, so that stale values do not stay on screen.
										iteminfo.ValueText = "---"; 
										iteminfo.UnitText = ""; 
									}
								}
							}
						}
					}

					// The formatted status text is displayed, and the raw valueStr is mapped to
					// the status icon.
					statusElement = (XmlElement)mvList.SelectSingleNode ("DeviceStatus/STATUS"); 
					if (statusElement != null)
					{ 
						disDeviceStatus.Text = statusElement.GetAttribute ("valueStrFm");  
						namurStatusId = methods.GetNamurStatusIconIndex (mArgs, statusElement.GetAttribute ("valueStr"));
					}
					else
					{
						// When there is no status element, the display shows "--" and the icon
						// falls back to ok.
						disDeviceStatus.Text = "--";
						namurStatusId = DtmMethodsBase.StatusIconId.ok;
					}
				}
				else
				{
					for(int i=0; i < this.mvDisplay.MvList.Items.Count ; i++)
					{
						MvItemInfo iteminfo = mvDisplay.MvList.Items[i];
						parameterName = iteminfo.Name; 

						// The name goes straight into the XPath predicate; for example, an item
						// named Level selects DynVal[@name="Level"].
						valueElement = (XmlElement)mvList.SelectSingleNode ("DynVal[@name=\"" + parameterName + "\"]");
						if (valueElement != null)
						{
							iteminfo.ValueText = valueElement.GetAttribute ("valueStrFm");
							iteminfo.UnitText = valueElement.GetAttribute ("unitStr");
						}
						else
						{
							iteminfo.ValueText = "---"; 
							iteminfo.UnitText = ""; 
						}
					}

					// The DynVal name that holds the device state depends on the platform: "P3"
					// reads a different name than all other platforms.
					if (context.Plattform == "P3")
						statusElement = (XmlElement)mvList.SelectSingleNode ("DynVal[@name=\"" +  "ZalvarenState" + "\"]");
					else
						statusElement = (XmlElement)mvList.SelectSingleNode ("DynVal[@name=\"" +  "DeviceState" + "\"]");
					// When a NamurState element exists it alone decides the icon, and only if its
					// status attribute is 3. Without it, the device state element is used under
					// the same status-3 rule. In every other case the icon stays ok.
					valueElement = (XmlElement)mvList.SelectSingleNode ("DynVal[@name=\"" +  "NamurState" + "\"]");

					namurStatusId = DtmMethodsBase.StatusIconId.ok;

					if (valueElement != null)
					{
						if (int.Parse (valueElement.GetAttribute ("status")) == 3)
							namurStatusId = methods.GetNamurStatusIconIndex (mArgs, valueElement.GetAttribute ("valueStr"));
					}
					else if (statusElement != null && int.Parse (statusElement.GetAttribute ("status")) == 3)
						namurStatusId = methods.GetNamurStatusIconIndex (mArgs, statusElement.GetAttribute ("valueStr"));


					// The text needs a status of 3. In that case a raw valueStr of "0" is shown as
					// "OK" and any other value as its formatted text; otherwise the text is "--".
					if (statusElement != null)
						if (int.Parse (statusElement.GetAttribute ("status")) == 3)
							if (statusElement.GetAttribute ("valueStr") == "0")
								disDeviceStatus.Text = "OK";
							else
								disDeviceStatus.Text = statusElement.GetAttribute ("valueStrFm");
						else
							disDeviceStatus.Text = "--";
					else
						disDeviceStatus.Text = "--";
				}

				// The simulation check comes after the status evaluation, because in simulation
				// the Test icon overrides any icon chosen above.
				this.mvDisplay.Simulation = mvList.GetAttribute ("simulation") == "1";
				if(this.mvDisplay.Simulation)
					namurStatusId = DtmMethodsBase.StatusIconId.Test;
				this.mvDisplay.CommError = mvList.GetAttribute ("commError") == "1";
			}

			else
			{
				// Having no list at all is treated as a communication error, and the status shows
				// "---".
				this.mvDisplay.CommError = true;
				this.disDeviceStatus.Text = "---";
			}

			// The display is repainted once, after all item texts and flags have been set.
			this.mvDisplay.Refresh();
		}


		/// <summary>
		/// Retrieve the MeasuringValue list from Dtm.
		/// </summary>
		private void populateMvList ()
		{
			// The layout is fetched only in synchronized mode. Otherwise the display is hidden and
			// MvList is left as it was.
			if(context.SynchronizedModeActive)
			{
				DtmMethodsBase methods = DtmMethodsBase.GetFunctionsByNamespace (context.FunctionNameSpace);
				MvItemInfoList mvList = (MvItemInfoList) methods.InvokeFunction("MeasValueList", new DtmMethodArgument (devData, context, 
						dictionary, 0, paramList), null);

				// A null result changes neither the visibility flag nor the layout.
				if (mvList != null) 
				{
					// The display is shown when the layout is marked Visible. One specific device
					// type id is also forced visible regardless of that flag.
					if(mvList.Visible)
						mvDisplayVisible = true;
					else if(context.DeviceTypeId == "170621") // Vegaset 61
					{
						mvDisplayVisible = true;
					}
					else
						mvDisplayVisible = false;
				
					// This is the layout that updateMv iterates on each refresh.
					this.mvDisplay.MvList = mvList;
				}
			}
			else
			{
				mvDisplayVisible = false;
			}
		}
		#endregion


		/// <summary>
		/// Create archive zip of the service record files by starting the external zip tool.
		/// </summary>
		private void ZipServiceRecord()
		{
			string ServiceRecordName = System.IO.Path.GetFileName(context.ServiceRecordFileName);
			string ServiceRecordDir = System.IO.Path.GetDirectoryName(context.ServiceRecordFileName);
			string binDir = System.IO.Path.Combine(context.DtmPath,"Bin");

			Process ZipProcess = new Process();

			// The argument opens with a quote, then the directory with a trailing backslash, then
			// the record name and the extensions, all separated by semicolons; the closing quote
			// is added when Arguments is set. For example, directory C:\Rec and name Tank1 start
			// the argument as "C:\Rec\;Tank1.
			string fileslist = ("\"" + ServiceRecordDir + "\\;" + ServiceRecordName);

			ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(context.DeviceTypeId);
			// The P3 platform and the FMCW measuring type add the P3 echo, P3 device trend and
			// event list extensions. All other devices use the P2 echo and the plain device trend
			// extensions.
			if (subId.Plattform == "P3" || subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
			{
				fileslist += ";" + EchoFileBase.EchoCurveP3Ext + ";" + TrendFileBase.DeviceTrendP3Ext + ";" + TrendFileBase.DtmTrendExt ;
				// Only the export extension gets a leading dot here; the extension constants are
				// appended exactly as they are defined.
				fileslist += ";" + VendorSpecifics.FileExtensions.EventListFileExtensions[0] + ";." + context.ExportFileExtension;
			}
			else
			{
				fileslist += ";" + EchoFileBase.EchoCurveP2Ext + ";" + TrendFileBase.DeviceTrendExt + ";" + TrendFileBase.DtmTrendExt ;
				fileslist += ";." + context.ExportFileExtension;
			}

			ZipProcess.StartInfo.Arguments = fileslist + "\"";
			ZipProcess.StartInfo.FileName = System.IO.Path.Combine(binDir, "CreateServiceZipFile.exe");
			ZipProcess.StartInfo.WorkingDirectory = binDir;

			// The tool is started without waiting for it to finish. A failure to start shows an
			// error box that names the executable through the dictionary.
			try
			{
				ZipProcess.Start();
			}
			catch
			{
				context.SpecificFunctionContext.FdtMessageBox(
					dictionary.Text ("text_sId_69", "CreateServiceZipFile.exe"), 
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
			}
		}


		/// <summary>
		/// start Multiviewer with the service record files as arguments
		/// </summary>
		private void StartMultiviewer()
		{
			string exportFileName = context.ServiceRecordFileName;
			string s =  System.IO.Path.GetDirectoryName(exportFileName);
			// The record name without its extension is the base for all three file paths, which
			// all sit in the record's directory.
			exportFileName = System.IO.Path.GetFileNameWithoutExtension(exportFileName);
			string multiviewerDir = System.IO.Path.Combine(context.DtmPath,"Multiviewer");
			string multiViewerExec = "Multiviewer";

			// When the vendor short name differs from the default, the short name is appended to
			// the executable name.
			if(context.DtmVendor.ShortName != "ZALVAREN")
				multiViewerExec = "Multiviewer" + context.DtmVendor.ShortName;

			Process multiviewerProcess = new Process();
			try
			{
				// Three paths are passed, each in quotes and separated by spaces: the DTM trend
				// file, the first event list extension and the P3 echo file.
				multiviewerProcess.StartInfo.Arguments =	"\"" + System.IO.Path.Combine(s,exportFileName + VendorSpecifics.FileExtensions.DTMTrendFileExtension)
															+ "\" \"" + System.IO.Path.Combine(s,exportFileName + VendorSpecifics.FileExtensions.EventListFileExtensions[0])
															+ "\" \"" + System.IO.Path.Combine(s,exportFileName + VendorSpecifics.FileExtensions.EchoP3FileExtension)
															+ "\"";
				multiviewerProcess.StartInfo.FileName = multiViewerExec + ".exe";

				multiviewerProcess.StartInfo.WorkingDirectory = multiviewerDir;
				multiviewerProcess.Start();
			}
			catch (Exception ex)
			{
				// A start failure is only written to debug output, together with the arguments;
				// the user sees no message.
				Debug.WriteLine("StartMultiviewer:" + ex.Message,"MainView");
				Debug.WriteLine("StartMultiviewer:" + multiviewerProcess.StartInfo.Arguments,"MainView");
			}
		}

		/// <summary>
		/// Collects the files that sit next to the service record, leaves out zip archives, and
		/// passes the rest to the data viewer export.
		/// </summary>
		private void ExportServiceRecordsToDataViewer()
		{
			ArrayList archivFiles = new ArrayList();

			// The pattern is the record name plus ".*"; for example, Tank1 matches Tank1.trd and
			// Tank1.zip, and the zip is dropped below.
			string[] localServiceRecords = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(context.ServiceRecordFileName),System.IO.Path.GetFileName(context.ServiceRecordFileName) + ".*");
			foreach (String localServiceRecordName in localServiceRecords)
				if (!(System.IO.Path.GetExtension(localServiceRecordName).ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith("zip")))
					// zip archives are left out
					archivFiles.Add(localServiceRecordName);

			// Export  
			DtmFunctions.ExportRecordsToDataViewer(context, dictionary, (string[])(archivFiles.ToArray(typeof(string))), false);
		}


		/// <summary>
		/// Startup sequence of the view: icons, language menu, status bar, non-synchronized panel,
		/// start info and service login check, ending with initialize().
		/// </summary>
		protected override bool addFdtAxInit()
		{
			#region InitIcons
			try
			{
				// The colour depth is set before any image is added, so that every image in the
				// list uses it.
				imageListToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;  // #10737
				// The order of these calls fixes each image's index in the toolbar image list.
				imageListToolbar.Images.Add(new System.Drawing.Icon(context.DtmPath + "\\Icons\\hide tree.ico"));
				imageListToolbar.Images.Add(new System.Drawing.Icon(context.DtmPath + "\\Icons\\hideInfo.ico"));
				imageListToolbar.Images.Add(new System.Drawing.Icon(context.DtmPath + "\\Icons\\load values from device.ico"));
				imageListToolbar.Images.Add(new System.Drawing.Icon(context.DtmPath + "\\Icons\\store values to device.ico"));
				// Wrapping one Icon in another Icon with a size picks the 16x16 image from the
				// icon file.
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\printer2.ico"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\helpdoc2.ico"), 16, 16));

				imageListToolbar.Images.Add(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGGERM.ICO"));
				imageListToolbar.Images.Add(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGNETH.ICO"));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLEng.ICO"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGSPAIN.ICO"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGFRAN.ICO"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGITALY.ICO"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGRUS.ICO"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(context.DtmPath + "\\Icons\\repair256.ico"));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGPORT.ICO"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\FLGChina.ICO"), 16, 16));
				imageListToolbar.Images.Add(new System.Drawing.Icon(new System.Drawing.Icon(context.DtmPath + "\\Icons\\Camera.ICO"), 16, 16));
				// The three PNG images are loaded as bitmaps and end up at the last indexes of the
				// list.
				imageListToolbar.Images.Add(new Bitmap(System.IO.Path.Combine(System.IO.Path.Combine(context.DtmPath, "Icons"), "StopHS.png")));
				imageListToolbar.Images.Add(new Bitmap(System.IO.Path.Combine(System.IO.Path.Combine(context.DtmPath, "Icons"), "PauseHS.png")));
				imageListToolbar.Images.Add(new Bitmap(System.IO.Path.Combine(System.IO.Path.Combine(context.DtmPath, "Icons"), "RecordText.png")));
			}

			catch (Exception e)
			{
				// The first missing file skips all the images after it. The error is reported and
				// initialisation continues with the steps below.
				context.SpecificFunctionContext.OnError("Icon not found:" + e.Message);
			}

			#endregion



			initializeLanguageMenu();

			statusBar1.Initialize(context);

			// #10711
			if(context.SynchronizedModeActive)
				panelNonSynchronized.Visible = false;
			else
				panelNonSynchronized.Visible = true;
			// The panel is positioned only after its visibility has been set.
			panelNonSynchronizedPosition();

			readStartInfo();

			//42726 zugriffstufen 3.x
			if((int)context.DtmUser >= (int)DtmContext.DtmUsers.ServiceAndEngineeringTools)
					menuItemServiceLogin.Checked = true;
				else
					menuItemServiceLogin.Checked = false;


			// The result of initialize() becomes the result of this override.
			return initialize();
		}


	}
}
