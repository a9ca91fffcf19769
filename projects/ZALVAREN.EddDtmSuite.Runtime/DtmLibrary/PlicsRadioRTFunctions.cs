/*
 * Supplies the device-specific runtime callbacks for four device type ids (170610, 170611, 170620
 * and 170621). It builds the measured-value, measured-value-page and diagnosis-page layouts as
 * MvItemInfoList trees, the selection lists for parameter editors, and post-edit and post-read
 * hooks that keep dependent variables consistent. Almost every decision switches on
 * arg.Context.DeviceTypeId, and IsMstActive is the gate the page builders call once per loop
 * number to decide which measuring loops appear. Display-value codes come in groups of four per
 * input, and DisplayValueXList, GetSelectedDisplayValueForMst and the EbValueSel mapping in
 * PostEditT6xInputNo and PostReadInputNo all share that grouping. Reset handling runs in three
 * steps: ResetAuswahl offers codes, ResetInformationXml wraps the chosen code in XML, and
 * ResetQuestionText parses it back to pick a confirmation text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Overrides MetScanPrMethods behaviour per device type id and adds predicates and list
	/// providers that are looked up by name. It holds no fields, so every result is computed from
	/// the DtmMethodArgument or DtmContext passed in.
	/// </summary>
	public class PlicsRadioRTFunctions : MetScanPrMethods
	{
		public PlicsRadioRTFunctions()
		{

		}

        /// <summary>
        /// Overload of the base block lookup that also takes instance data, so input 3 can be
        /// redirected. For example, on 170620 with Input3Selection = 5, EB item 3 resolves to block
        /// 5. The page builders use this overload for EB lookups, while DiagValuePageList uses the
        /// base overload for FB.
        /// </summary>
        public int BlockNoFromItemNo(int indexNo, string blockType, 
            string blockPhys, string deviceTypeId, 
            InstanceVariables devData)
        {
            // For device 170620, input 3 of type EB maps to whatever block Input3Selection names.
            // All other cases use the table lookup in the base overload.
            if (deviceTypeId == "170620" && indexNo == 3 && blockType == "EB")
                return devData.GetVariable("Input3Selection").ValueInt;
            return BlockNoFromItemNo(indexNo, blockType, blockPhys, deviceTypeId);
        }

        /// <summary>
        /// Returns one comma-separated string of twelve variable names with no spaces.
        /// ChangeCounterEb is the counter that CheckAutomaticUploadRequired compares against the
        /// device.
        /// </summary>
        public override string GetChangeCounterList(DtmMethodArgument arg)
        {
            return "ChangeCounterAb,ChangeCounterEb,ChangeCounterFb,ChangeCounterPb,ChangeCounterMb,ChangeCounterCb,ChangeCounterTb,ChangeCounterSb,ChangeCounterLinTable,ChangeCounterFile1,ChangeCounterFile2,ChangeCounterFile3";
        }

        public override string SgHeaderTextCol2(DtmMethodArgument arg)
        {
            return "";
        }

        /// <summary>
        /// 170621 gets the online display name, and every other id, including unknown ones, gets
        /// the other name.
        /// </summary>
        public override string GetCompactMvDisplayName(DtmContext context)
        { 
            if (context.DeviceTypeId == "170621")
                return "compactMsValDisplayOnline";
            else return "compactMsValDisplayMet";
        }

        public override bool ConfigPageVisible(ZALVAREN.EddDtmSuite.Runtime.DtmContext context)
        { return false; }

		[DtmFunctionAttribute("Liste der Messwerte die im DTM angezeigt werden")]
		[UsedVariables("")]
		public override MvItemInfoList MeasValueList(DtmMethodArgument arg)
		{
			MvItemInfoList iList = new MvItemInfoList();
			iList.Blocks = new MvItemInfoListCollection();

            // Device 170621 shows no measured values at all. The list is returned empty and
            // hidden.
            if (arg.Context.DeviceTypeId == "170621")
            {
                iList.Visible = false;
                return iList;
            }

            // For 170611 there is exactly one block, for loop 1, built without calling IsMstActive
            // and with an empty label. The four items use type codes 10, 1, 2 and 3, the same
            // codes that GetSelectedDisplayValueForMst returns.
            if (arg.Context.DeviceTypeId == "170611")
            {
                int msNo = 1;
                DtmMethodArgument argChild = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, msNo);
                MvItemInfoList iBlock = new MvItemInfoList();
                iBlock.Name = "MST_" + msNo.ToString("000");
                iBlock.Label = "";
                iBlock.ItemNo = msNo;
                
                MvItemInfo iItem = new MvItemInfo("MW_phys", MeasValueTypeText(10, arg.Dictionary));
                iBlock.Items.Add(iItem);
                iItem = new MvItemInfo("MW_proz", MeasValueTypeText(1, arg.Dictionary));
                iBlock.Items.Add(iItem);
                iItem = new MvItemInfo("MW_linproz", MeasValueTypeText(2, arg.Dictionary));
                iBlock.Items.Add(iItem);
                iItem = new MvItemInfo("MW_skal", MeasValueTypeText(3, arg.Dictionary));
                iBlock.Items.Add(iItem);

                iList.Blocks.Add(iBlock);
            }
            else 
            {
                // Only loops 1..3 get a block here, even when MaxMstCount is larger, so loops 4
                // and 5 never appear in this list.
                for (int msNo = 1; msNo <= arg.Variables.GetVariable("MaxMstCount").ValueInt; msNo++)
                {
                    DtmMethodArgument argChild = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, msNo);
                    if (IsMstActive(argChild))
                    {
                        if (msNo < 4)
                        {
                            MvItemInfoList iBlock = new MvItemInfoList();
                            iBlock.Name = "MST_" + msNo.ToString("000");
                            // Only 170620 gets a per-loop label from MstLabelText. 170610 blocks
                            // get an empty label, as 170611 does above.
                            if (arg.Context.DeviceTypeId == "170620")
                                iBlock.Label = MetScanPrMethods.MstLabelText(msNo, arg.Context, arg.Dictionary);
                            else
                                iBlock.Label = "";
                            iBlock.ItemNo = msNo;

                            MvItemInfo iiPhys = new MvItemInfo("MW_phys", MeasValueTypeText(10, arg.Dictionary));
                            iBlock.Items.Add(iiPhys);
                            MvItemInfo iiProz = new MvItemInfo("MW_proz", MeasValueTypeText(1, arg.Dictionary));
                            iBlock.Items.Add(iiProz);
                            MvItemInfo iiLinProz = new MvItemInfo("MW_linproz", MeasValueTypeText(2, arg.Dictionary));
                            iBlock.Items.Add(iiLinProz);
                            MvItemInfo iiSkal = new MvItemInfo("MW_skal", MeasValueTypeText(3, arg.Dictionary));
                            iBlock.Items.Add(iiSkal);
                            iList.Blocks.Add(iBlock);
                        }
                    }
                }
            }
            return iList;
		}


		[DtmFunctionAttribute("Liste der Messwerte die auf der Messwert-Page angezeigt werden ")]
		[UsedVariables("")]
		public override MvItemInfoList MeasValuePageList(DtmMethodArgument arg)
		{
			// 170611 and 170621 get the single-loop layout. 170610, 170620 and any unrecognised id
			// fall through to the multi-loop layout.
			if (arg.Context.DeviceTypeId == "170611" || arg.Context.DeviceTypeId == "170621")
				return MeasValuePageListR6x(arg);
			else
				return MeasValuePageListT6x(arg);
		}

		private MvItemInfoList MeasValuePageListT6x(DtmMethodArgument arg)
		{
			MvItemInfoList iList = new MvItemInfoList();
			iList.Blocks = new MvItemInfoListCollection();
			// The "All" block is added to the result before it has any items. The same object is
			// filled later, once per active loop, so it stays first in Blocks while its items
			// follow the order of the loops.
			MvItemInfoList iAll = new MvItemInfoList();
			iAll.Name = "All";
			iAll.Label = arg.Dictionary.Text("author_sId_136");
			iAll.ContentType = "All";
			iList.Blocks.Add(iAll);

			for (int msNo = 1; msNo <= 3; msNo++)
			{
				DtmMethodArgument argChild = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, msNo);
				if (IsMstActive(argChild))
				{
					MvItemInfoList iBlock = new MvItemInfoList();
					iBlock.Name = "MST_" + msNo.ToString("000");
					// The label is a dictionary text, a space and the loop number. For loop 2 this
					// gives the text followed by " 2".
					iBlock.Label = arg.Dictionary.Text("4342") + " " + msNo.ToString();
					iBlock.ContentType = "MeasLoop";
					iBlock.ItemNo = msNo;
					// Uses the overload that consults Input3Selection, so loop 3 on 170620 may
					// point at a different EB block than the table gives.
					int ebItemNo = BlockNoFromItemNo(msNo, "EB", "", arg.Context.DeviceTypeId, arg.Variables);
					bool isEbConstText = false;
					// Selection 13 on input 3 shows a constant sensor-type text instead of the
					// three EB variables.
					if (arg.Context.DeviceTypeId == "170620" && msNo == 3)
						isEbConstText = arg.Variables.GetVariable("Input3Selection").ValueInt == 13;
					if (isEbConstText)
					{
						MvItemInfo iiSensorTypeText = new MvItemInfo("EbSensorTypeText", arg.Dictionary.Text("3303"));
						iiSensorTypeText.ContentType = "Const";
						iiSensorTypeText.BlockNo = ebItemNo;
						iiSensorTypeText.BlockType = "EB";
						iiSensorTypeText.ValueText = arg.Dictionary.Text("author_sId_97");
						iBlock.Items.Add(iiSensorTypeText);
					}
					else
					{
						MvItemInfo iiSensorTypeText = new MvItemInfo("EbSensorTypeText", arg.Dictionary.Text("3303"));
						iiSensorTypeText.ContentType = "Variable";
						iiSensorTypeText.BlockNo = ebItemNo;
						iiSensorTypeText.BlockType = "EB";
						iBlock.Items.Add(iiSensorTypeText);

						MvItemInfo iiSensorAddress = new MvItemInfo("EbSensorAddress", arg.Dictionary.Text("40"));
						iiSensorAddress.ContentType = "Variable";
						iiSensorAddress.BlockNo = ebItemNo;
						iiSensorAddress.BlockType = "EB";
						iBlock.Items.Add(iiSensorAddress);

						MvItemInfo iiSensorTag = new MvItemInfo("EbSensorTag", arg.Dictionary.Text("2902"));
						iiSensorTag.ContentType = "Variable";
						iiSensorTag.BlockNo = ebItemNo;
						iiSensorTag.BlockType = "EB";
						iBlock.Items.Add(iiSensorTag);
					}
					// These item names carry the block prefix, for example "MST_002/MW_phys" for
					// loop 2, while the EB items above are addressed by BlockNo and BlockType
					// instead.
					MvItemInfo iiPhys = new MvItemInfo(iBlock.Name + "/MW_phys", arg.Dictionary.Text("3804"));
					iBlock.Items.Add(iiPhys);
					MvItemInfo iiProz = new MvItemInfo(iBlock.Name + "/MW_proz", arg.Dictionary.Text("9"));
					iBlock.Items.Add(iiProz);
					MvItemInfo iiLinProz = new MvItemInfo(iBlock.Name + "/MW_linproz", arg.Dictionary.Text("11"));
					iBlock.Items.Add(iiLinProz);
					MvItemInfo iiSkal = new MvItemInfo(iBlock.Name + "/MW_skal", arg.Dictionary.Text("10"));
					iBlock.Items.Add(iiSkal);
					// The "All" overview shows the linearised percent of each active loop,
					// labelled by its loop number.
					MvItemInfo iiCompact = new MvItemInfo(iBlock.Name + "/MW_linproz", msNo.ToString(""));
					iAll.Items.Add(iiCompact);
					iList.Blocks.Add(iBlock);
				}
			}

			if (arg.Context.DeviceTypeId == "170620")
			{
				// Loops 4 and 5 exist only on 170620, where IsMstActive reports them as active.
				// They carry a switching value rather than the four analogue values.
				for (int fbNo = 4; fbNo <= 5; fbNo++)
				{
					DtmMethodArgument argChild = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, fbNo);
					if (IsMstActive(argChild))
					{
						MvItemInfoList iBlock = new MvItemInfoList();
						iBlock.Name = "MST_" + fbNo.ToString("000");
						iBlock.Label = arg.Dictionary.Text("4342") + " " + fbNo.ToString();
						iBlock.ContentType = "MeasLoop";
						iBlock.ItemNo = fbNo;

						// The single switching-value item is addressed as "MST_004/MW_schalt" or
						// "MST_005/MW_schalt", with no EB items.
						MvItemInfo iiSensorTypeText = new MvItemInfo(iBlock.Name + "/MW_schalt", arg.Dictionary.Text("7315"));
						iBlock.Items.Add(iiSensorTypeText);

						// Switching loops add their physical value to the overview, not
						// MW_linproz.
						MvItemInfo iiCompact = new MvItemInfo(iBlock.Name + "/MW_phys", fbNo.ToString(""));
						iAll.Items.Add(iiCompact);
						iList.Blocks.Add(iBlock);
					}
				}
			}
			return iList;
		}

		/// <summary>
		/// Layout for 170611 and 170621. Loop 1 is built unconditionally without IsMstActive, so it
		/// appears even on 170621, where IsMstActive reports every loop as inactive.
		/// </summary>
		private MvItemInfoList MeasValuePageListR6x(DtmMethodArgument arg)
		{
			MvItemInfoList iList = new MvItemInfoList();
			iList.Blocks = new MvItemInfoListCollection();
			MvItemInfoList iAll = new MvItemInfoList();
			iAll.Name = "All";
			iAll.Label = arg.Dictionary.Text("author_sId_136");
			iAll.ContentType = "All";
			iList.Blocks.Add(iAll);
			int msNo = 1;
			DtmMethodArgument argChild = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, msNo);
			MvItemInfoList iBlock = new MvItemInfoList();
			iBlock.Name = "MST_" + msNo.ToString("000");
			iBlock.Label = arg.Dictionary.Text("4342") + " " + msNo.ToString();
			iBlock.ContentType = "MeasLoop";
			iBlock.ItemNo = msNo;

			// T6xAddress and T6xInputNo are plain variables with no BlockNo or BlockType set.
			// Their values come from PostReadInputNo and are written back through
			// PostEditT6xAddress and PostEditT6xInputNo.
			MvItemInfo iiSensorTypeText = new MvItemInfo("T6xAddress", arg.Dictionary.Text("author_sId_94"));
			iiSensorTypeText.ContentType = "Variable";
			iBlock.Items.Add(iiSensorTypeText);

			iiSensorTypeText = new MvItemInfo("T6xInputNo", arg.Dictionary.Text("author_sId_95"));
			iiSensorTypeText.ContentType = "Variable";
			iBlock.Items.Add(iiSensorTypeText);

			MvItemInfo iiPhys = new MvItemInfo(iBlock.Name + "/MW_phys", arg.Dictionary.Text("3804"));
			iBlock.Items.Add(iiPhys);
			MvItemInfo iiProz = new MvItemInfo(iBlock.Name + "/MW_proz", arg.Dictionary.Text("9"));
			iBlock.Items.Add(iiProz);
			MvItemInfo iiLinProz = new MvItemInfo(iBlock.Name + "/MW_linproz", arg.Dictionary.Text("11"));
			iBlock.Items.Add(iiLinProz);
			MvItemInfo iiSkal = new MvItemInfo(iBlock.Name + "/MW_skal", arg.Dictionary.Text("10"));
			iBlock.Items.Add(iiSkal);
			MvItemInfo iiCompact = new MvItemInfo(iBlock.Name + "/MW_linproz", msNo.ToString(""));
			iAll.Items.Add(iiCompact);
			iList.Blocks.Add(iBlock);

			// Only 170611 gets an extra "AB_002" block with ContentType "Current". It has a label
			// but no items.
			if (arg.Context.DeviceTypeId == "170611")
            {
		          MvItemInfoList newOne = new MvItemInfoList();
                  newOne.ContentType="Current";
                  newOne.Label = arg.Dictionary.Text("3502");
                  newOne.Name = "AB_002";
                  iList.Blocks.Add(newOne);
			}
			return iList;
		}

		/// <summary>
		/// Maps a loop's stored display selection to one of the value type codes 10, 1, 2 or 3. For
		/// example, DisplayValue2Sel = 7 falls in the group 3, 7, 11, 13 and returns 10.
		/// </summary>
		public override int GetSelectedDisplayValueForMst(DtmMethodArgument arg)
		{
			int vs = 2;
			int dvt = 0;
			// Loops 4 and 5 return 1000 before any DisplayValueNSel lookup, so no variable is read
			// for them.
			if (arg.BlockNo == 4 || arg.BlockNo == 5)
				return 1000;
			// The variable name is built from the loop number, so BlockNo 2 reads
			// "DisplayValue2Sel". Unlike most lookups in this class, the result is null-checked.
			InstanceVariable v = arg.Variables.GetVariable(String.Format("DisplayValue{0}Sel", arg.BlockNo));
			if (v != null)
				dvt = v.ValueInt;
			// Each group of codes maps to one value type: 10 = physical, 1 = percent, 2 =
			// linearised percent, 3 = scaled. These are the same numbers as MeasValueTypeText and
			// DisplayValueSelection. A missing variable, or a code outside 1..13, keeps the
			// default of 2.
			switch (dvt)
			{
				case 1:
				case 5:
				case 9:
					vs = 2;
					break;
				case 2:
				case 6:
				case 10:
					vs = 1;
					break;
				case 3:
				case 7:
				case 11:
				case 13:
					vs = 10;
					break;
				case 4:
				case 8:
				case 12:
					vs = 3;
					break;
			}
			return vs;
		}

		[DtmFunctionAttribute("Liste der Diagnosewerte die auf der Diagnose-Page angezeigt werden (momentan nur für MET gültig!)")]
		[UsedVariables("")]
		public override MvItemInfoList DiagValuePageList(DtmMethodArgument arg)
		{
			MvItemInfoList iList = new MvItemInfoList();
			iList.Blocks = new MvItemInfoListCollection();

			// Two fixed blocks come first: a signal block with no items and a device status block.
			// Later items go into the second block, because iBlock is reassigned before they are
			// added.
			MvItemInfoList iBlock = new MvItemInfoList();
			iBlock.Name = "SB_001/SIGNAL";
			iBlock.Label = arg.Dictionary.Text("7306");
			iBlock.ContentType = "SignalValue";
			iList.Blocks.Add(iBlock);
			iBlock= new MvItemInfoList();
			iBlock.Name = "DeviceStatus/STATUS";
			iBlock.Label = arg.Dictionary.Text("3606");
			iBlock.ContentType = "DeviceStatus";
			iList.Blocks.Add(iBlock);

			// The status, serial number and firmware items all land in the "DeviceStatus/STATUS"
			// block, since iBlock now refers to that block.
			MvItemInfo iiSensorStatus = new MvItemInfo("DeviceStatus/STATUS", arg.Dictionary.Text("3606"));
			iiSensorStatus.ContentType = "Status";
			iBlock.Items.Add(iiSensorStatus);

			MvItemInfo iiSensorType = new MvItemInfo("Serialnumber", arg.Dictionary.Text("1099"));
			iiSensorType.ContentType = "Variable";
			iBlock.Items.Add(iiSensorType);

			MvItemInfo iiSensorSerial = new MvItemInfo("FirmwareVersion", arg.Dictionary.Text("2223"));
			iiSensorSerial.ContentType = "Variable";
			iBlock.Items.Add(iiSensorSerial);

			// On 170621, IsMstActive is false for every loop and the statistics check below
			// excludes it, so only the two fixed blocks are returned.
			for (int msNo = 1; msNo <= arg.Variables.GetVariable("MaxMstCount").ValueInt; msNo++)
			{
				DtmMethodArgument argChild = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, msNo);
				if (IsMstActive(argChild))
				{
					int fbBlockNo = BlockNoFromItemNo(msNo, "FB", "", arg.Context.DeviceTypeId);
					MvItemInfoList iMstBlock = new MvItemInfoList();
					iMstBlock.Name = "MST_" + msNo.ToString("000");
					// The loop number is passed as an argument to the dictionary text rather than
					// appended, unlike the "4342" labels on the measured-value page.
					iMstBlock.Label = arg.Dictionary.Text("author_sId_119", msNo.ToString());
					iMstBlock.ContentType = "MeasLoop";
					iMstBlock.ItemNo = msNo;
					iList.Blocks.Add(iMstBlock);

					if (arg.Context.DeviceTypeId == "170611")
					{
						// A 170611 loop shows its loop status plus the receiver's T6xAddress and
						// T6xInputNo. Both have BlockNo 0 and an empty BlockType, because they are
						// not tied to an EB block.
						iiSensorStatus = new MvItemInfo("MST_" + msNo.ToString("000") + "/MstSTATUS", arg.Dictionary.Text("3854"));
						iMstBlock.Items.Add(iiSensorStatus);

						MvItemInfo iiSensorTypeText = new MvItemInfo("T6xAddress", arg.Dictionary.Text("author_sId_94"));
						iiSensorTypeText.ContentType = "Variable";
						iiSensorTypeText.BlockNo = 0;
						iiSensorTypeText.BlockType = "";
						iMstBlock.Items.Add(iiSensorTypeText);

						iiSensorTypeText = new MvItemInfo("T6xInputNo", arg.Dictionary.Text("author_sId_95"));
						iiSensorTypeText.ContentType = "Variable";
						iiSensorTypeText.BlockNo = 0;
						iiSensorTypeText.BlockType = "";
						iMstBlock.Items.Add(iiSensorTypeText);
					}
					// The 170611 branch above and this branch exclude each other by device type.
					// For 170610 and 170620, loops 1..3 show EB sensor data, and any higher loop
					// shows a constant text instead.
					if (arg.Context.DeviceTypeId == "170610" || arg.Context.DeviceTypeId == "170620")
						if (msNo < 4)
						{
							iiSensorStatus = new MvItemInfo("MST_" + msNo.ToString("000") + "/MstSTATUS", arg.Dictionary.Text("3854"));
							iMstBlock.Items.Add(iiSensorStatus);

							// Same EB resolution and input-3 constant-text rule as in
							// MeasValuePageListT6x. In the constant case here, though, the item
							// gets no BlockNo or BlockType.
							int ebItemNo = BlockNoFromItemNo(msNo, "EB", "", arg.Context.DeviceTypeId, arg.Variables);
							bool isEbConstText = false;
							if (arg.Context.DeviceTypeId == "170620" && msNo == 3)
								isEbConstText = arg.Variables.GetVariable("Input3Selection").ValueInt == 13;
							if (isEbConstText)
							{
								MvItemInfo iiSensorTypeText = new MvItemInfo("EbSensorTypeText", arg.Dictionary.Text("3303"));
								iiSensorTypeText.ContentType = "Const";
								iiSensorTypeText.ValueText = arg.Dictionary.Text("author_sId_97");
								iMstBlock.Items.Add(iiSensorTypeText);
							}
							else
							{
								MvItemInfo iiSensorTypeText = new MvItemInfo("EbSensorTypeText", arg.Dictionary.Text("3303"));
								iiSensorTypeText.ContentType = "Variable";
								iiSensorTypeText.BlockNo = ebItemNo;
								iiSensorTypeText.BlockType = "EB";
								iMstBlock.Items.Add(iiSensorTypeText);

								MvItemInfo iiSensorAddress = new MvItemInfo("EbSensorAddress", arg.Dictionary.Text("40"));
								iiSensorAddress.ContentType = "Variable";
								iiSensorAddress.BlockNo = ebItemNo;
								iiSensorAddress.BlockType = "EB";
								iMstBlock.Items.Add(iiSensorAddress);

								MvItemInfo iiSensorTag = new MvItemInfo("EbSensorTag", arg.Dictionary.Text("2902"));
								iiSensorTag.ContentType = "Variable";
								iiSensorTag.BlockNo = ebItemNo;
								iiSensorTag.BlockType = "EB";
								iMstBlock.Items.Add(iiSensorTag);
							}
						}
						else
						{
							// On 170620 this branch is reached for loops 4 and 5, the only active
							// loops above 3. The constant item has an empty name and shows only
							// its label and fixed value text.
							MvItemInfo iiSensorTypeText = new MvItemInfo("", arg.Dictionary.Text("7315"));
							iiSensorTypeText.ContentType = "Const";
							iiSensorTypeText.ValueText = arg.Dictionary.Text("author_sId_135");
							iMstBlock.Items.Add(iiSensorTypeText);
						}
				}
			}

			// The statistics block is added for every device type except 170621.
			if ((arg.Context.DeviceTypeId == "170611") ||
				(arg.Context.DeviceTypeId == "170610" || arg.Context.DeviceTypeId == "170620"))
			{
				MvItemInfoList iMstBlock = new MvItemInfoList();
				iMstBlock.Name = "Statistics";
				iMstBlock.Label = arg.Dictionary.Text("6461");
				iMstBlock.ContentType = "Statistics";
				iList.Blocks.Add(iMstBlock);
			}
			return iList;
		}

		[DtmFunctionAttribute("Messstelle ist aktiv")]
		[UsedVariables("")]
		public override bool IsMstActive(DtmMethodArgument arg)
		{
			bool active = false;
			int msNo = arg.BlockNo;
			// An unknown device type leaves every loop inactive. On 170610, only loop 1 is active.
			switch (arg.Context.DeviceTypeId)
			{
				case "170610":
				case "170620":
					// Loop numbers outside 1..5, such as 0 or 6, match no case and stay inactive.
					switch (msNo)
					{
						case 1:
							active = true;
							break;
						case 2:
						case 3:
							active = (arg.Context.DeviceTypeId == "170620");
							break;
						case 4:
						case 5:
							// isPradTMehrkanal is true only for 170620, so in this arm loops 4 and
							// 5 are active on 170620 and inactive on 170610.
							if (this.isPradTMehrkanal(arg))
								active = true;
							else 
								active = false;
							break;
					}
					break;
				case "170611":
				case "170621":
					// bei Radio-Gateway ist eine Mess-Stelle immer inaktiv
					if (this.isPradRGateway(arg))
						active = false;
					else if (msNo == 1)
						active = true;
					else
						active = false;
					break;
			}
			return active;
		}

		[DtmFunctionAttribute("PLICSRADIO T6x")]
		[UsedVariables("")]
		public bool isPradT6x(DtmMethodArgument arg)
		{
			// True for both ids that use the multi-loop page layout. ResetAuswahl uses it to
			// decide whether to offer reset code 1000.
			return (arg.Context.DeviceTypeId == "170610" || arg.Context.DeviceTypeId == "170620");
		}

		[DtmFunctionAttribute("PLICSRADIO R61 angeschlossen?")]
		[UsedVariables("")]
		public bool isPradRStandalone(DtmMethodArgument arg)
		{
			// PostReadInputNo uses this to restrict the EbValueSel-to-input conversion to 170611.
			if (arg.Context.DeviceTypeId == "170611")
				return true;
			else
				return false;
		}

		[DtmFunctionAttribute("PLICSRADIO R62 angeschlossen?")]
		[UsedVariables("")]
		public bool isPradRGateway(DtmMethodArgument arg)
		{
			// IsMstActive uses this to mark every loop inactive on 170621.
			if (arg.Context.DeviceTypeId == "170621")
				return true;
			else
				return false;
		}

		[DtmFunctionAttribute("PLICSRADIO R62 angeschlossen?")]
		[UsedVariables("")]
		public bool isNotPradRGateway(DtmMethodArgument arg)
		{
			// The exact negation of isPradRGateway, so unknown device ids also return true here.
			if (arg.Context.DeviceTypeId == "170621")
				return false;
			else
				return true;
		}

		[DtmFunctionAttribute("PLICSRADIO T61 angeschlossen?")]
		[UsedVariables("")]
		public bool isPradTEinkanal(DtmMethodArgument arg)
		{
			if (arg.Context.DeviceTypeId == "170610")
				return true;
			else
				return false;
		}

		[DtmFunctionAttribute("PLICSRADIO T62 angeschlossen?")]
		[UsedVariables("")]
		public bool isPradTMehrkanal(DtmMethodArgument arg)
		{
			// True only for 170620. IsMstActive uses it to enable loops 4 and 5.
			if (arg.Context.DeviceTypeId == "170620")
				return true;
			else
				return false;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public override SelectionList AbFalseSignalModeList(DtmMethodArgument arg)
		{
			SelectionList sList = new SelectionList();

			// The codes are not in ascending order. Each entry pairs a device code with its label,
			// and entries are listed in the order they are added here. Only the first label comes
			// from the dictionary, while the others are fixed current values.
			sList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("3572")));
			sList.Items.Add(new SelctionListItem(0, "0 mA"));
			sList.Items.Add(new SelctionListItem(6, "3.6 mA"));
			sList.Items.Add(new SelctionListItem(10, "4 mA"));
			sList.Items.Add(new SelctionListItem(11, "20 mA"));
			sList.Items.Add(new SelctionListItem(5, "20.5 mA"));
			sList.Items.Add(new SelctionListItem(1, "22 mA"));
			return sList;
		}

		[DtmFunctionAttribute("")]
		public SelectionList ActivePassiveList(DtmMethodArgument arg)
		{
			// The codes here are the strings "0" and "1", not integers as in most other lists in
			// this class.
			SelectionList sList = new SelectionList();
            // The first option is offered only when ApprovalEx is 0. Otherwise the list holds just
            // the entry "1".
            if (arg.Variables.GetVariable("ApprovalEx").ValueInt == 0)
			    sList.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("7300")));
			sList.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6312")));
			return sList;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("FirmwareVersion,FbSensorType,FbType")]
		public override SelectionList DisplayValueSelection(DtmMethodArgument arg)
		{
			SelectionList sList = new SelectionList();

			// The four codes are fixed and the same for every loop, unlike DisplayValueXList,
			// whose codes depend on the input number.
			sList.Items.Add(new SelctionListItem(10, arg.Dictionary.Text("3804"))); // Physikalischen Wert anzeigen
			sList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("9"))); // Prozentwert anzeigen
			sList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("11"))); // Prozentwert mit Linearisierung [11] "Wert lin. proz." 
			sList.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("10"))); // Skalenwert mit Einheit [10] "Skalierten Messwert anzeigen" 
			return sList;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public override bool HartRetryCountVisible(DtmMethodArgument arg)
		{
			// Visible only for the ServiceAndEngineeringTools user. Every other DtmUsers value
			// hides the setting.
			if (arg.Context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools)
				return true;
			else
				return false;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("AbType")]
		public override SelectionList AbValueSelection(DtmMethodArgument arg)
		{
			SelectionList sList = new SelectionList();

			// Offers a single option, code 2, so the value cannot be changed to anything else
			// through this list.
			sList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("11"))); // Prozentwert mit Linearisierung [11] "Wert lin. proz." 
			return sList;
		}

		[DtmFunctionAttribute("nur für R61")]
		[UsedVariables("")]
		public SelectionList EbValueSelection(DtmMethodArgument arg)
		{
			// Always returns a new, empty list.
			return new SelectionList();
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public SelectionList RadioAddressList(DtmMethodArgument arg)
		{
			SelectionList sList = new SelectionList();
			// Offers addresses 1 through 6, the same range that GetScanRange uses for 170611 and
			// 170621.
			for (int i = 1; i <= 6; i++)
				sList.Items.Add(new SelctionListItem(i, i.ToString()));
			return sList;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public void PostEditRadioAddress(DtmMethodArgument arg)
		{
			// The target address always follows the radio address after an edit, so the two stay
			// equal.
			arg.Variables.GetVariable("TargetAddress").ValueStr =
				arg.Variables.GetVariable("RadioAddress").ValueStr;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public SelectionList RadioChannelList(DtmMethodArgument arg)
		{
			SelectionList sList = new SelectionList();
			// Channels start at 0, unlike addresses, which start at 1 in RadioAddressList.
			for (int i = 0; i <= 6; i++)
				sList.Items.Add(new SelctionListItem(i, i.ToString()));
			return sList;
		}

		[UsedVariables("SafeOperation")]
		[DtmFunctionAttribute("")]
		public bool RadioPinEnabled(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
		{
			// The PIN is enabled only when SafeOperation is exactly 1. Any other value, such as 2,
			// leaves it disabled.
			return arg.Variables.GetVariable("SafeOperation").ValueInt == 1;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("SafeOperation,RadioPin")]
		public void PostEditSafeOperation(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
		{
			// The PIN is tied to SafeOperation: "0000" means safe operation is off.
			// PostReadSafeOperation relies on this when it derives SafeOperation back from the
			// PIN.
			if (arg.Variables.GetVariable("SafeOperation").ValueInt == 0)
			{
				arg.Variables.GetVariable("RadioPin").ValueStr = "0000";
				arg.Variables.GetVariable("RadioPin").SetOfflineChanged();
			}
			else
			{
				// Any non-zero SafeOperation writes "9999". For example, SafeOperation 2 becomes
				// "9999", which PostReadSafeOperation reads back as 1, not 2.
				arg.Variables.GetVariable("RadioPin").ValueStr = "9999";
				arg.Variables.GetVariable("RadioPin").SetOfflineChanged();
			}
		}

		[UsedVariables("RadioPin,SafeOperation")]
		[DtmFunctionAttribute("")]
		public void PostReadSafeOperation(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
		{
			// Any PIN other than "0000", including "9999" set by PostEditSafeOperation, counts as
			// safe operation on.
			if (arg.Variables.GetVariable("RadioPin").ValueStr == "0000")
				arg.Variables.GetVariable("SafeOperation").ValueInt = 0;
			else
				arg.Variables.GetVariable("SafeOperation").ValueInt = 1;
		}

		public override bool HardwareExchangeSupported(ZALVAREN.EddDtmSuite.Runtime.DtmContext context)
		{
			// Returns true for every device type, whatever the context holds.
			return true;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public SelectionList DisplayValue1List(DtmMethodArgument arg)
		{
			// DisplayValue1List, DisplayValue2List and DisplayValue3List differ only in the fixed
			// input number they pass to DisplayValueXList.
			return DisplayValueXList(arg, 1);
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public SelectionList DisplayValue2List(DtmMethodArgument arg)
		{
			return DisplayValueXList(arg, 2);
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public SelectionList DisplayValue3List(DtmMethodArgument arg)
		{
			return DisplayValueXList(arg, 3);
		}

		public SelectionList DisplayValueXList(DtmMethodArgument arg, int inputNo)
		{
			SelectionList sList = new SelectionList();
			// Display value codes come in groups of four per input. For input 2, startIdx is 4, so
			// the list offers 7 (physical), 6 (percent), 5 (linearised percent) and 8 (scaled).
			// The codes match the groups in GetSelectedDisplayValueForMst.
			int startIdx = (inputNo - 1) * 4;
			// The physical entry is the third code of the group. Input 1 gives 3 and input 3 gives
			// 11, which both map to type 10 in GetSelectedDisplayValueForMst.
			int firstIdx = ((inputNo - 1) * 4) + 3;
			// When input 3 is switched to selection 13, the physical entry uses code 13 in place
			// of 11.
			if (inputNo == 3 && arg.Variables.GetVariable("Input3Selection").ValueInt == 13)
				firstIdx = 13;
			// The entry order is physical, percent, linearised percent and scaled. For input 1 the
			// codes are 3, 2, 1 and 4, which GetSelectedDisplayValueForMst maps to 10, 1, 2 and 3.
			sList.Items.Add(new SelctionListItem(firstIdx, arg.Dictionary.Text("3804")));
			sList.Items.Add(new SelctionListItem(startIdx + 2, arg.Dictionary.Text("9")));
			sList.Items.Add(new SelctionListItem(startIdx + 1, arg.Dictionary.Text("11")));
			sList.Items.Add(new SelctionListItem(startIdx + 4, arg.Dictionary.Text("10")));
			return sList;
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("DisplayValueType3")]
		public void PostEditDisplayValue3(DtmMethodArgument arg)
		{
			// Selection 13 on input 3 forces display type 0, and every other selection forces type
			// 2. The value the user chose is always overwritten.
			if (arg.Variables.GetVariable("Input3Selection").ValueInt == 13)
				arg.Variables.GetVariable("DisplayValueType3").ValueInt = 0;
			else
				arg.Variables.GetVariable("DisplayValueType3").ValueInt = 2;
			arg.Variables.GetVariable("DisplayValueType3").SetOfflineChanged();
		}

		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public override SelectionList DisplayView(DtmMethodArgument arg)
		{
			SelectionList sList = new SelectionList();
			// An unrecognised device type gets an empty list. 170610 and 170611 get the same two
			// entries.
			switch (arg.Context.DeviceTypeId)
			{
				case "170610":
					sList.Items.Add(new SelctionListItem(10006, arg.Dictionary.Text("author_sId_116")));
					sList.Items.Add(new SelctionListItem(10005, arg.Dictionary.Text("4342")));

					break;
				case "170611":
					sList.Items.Add(new SelctionListItem(10006, arg.Dictionary.Text("author_sId_116")));
					sList.Items.Add(new SelctionListItem(10005, arg.Dictionary.Text("4342")));
					break;
				case "170620":
					sList.Items.Add(new SelctionListItem(10008, arg.Dictionary.Text("7306")));
					sList.Items.Add(new SelctionListItem(10004, arg.Dictionary.Text("author_sId_117")));
					sList.Items.Add(new SelctionListItem(10020, arg.Dictionary.Text("author_sId_118")));
					break;
				case "170621":
					sList.Items.Add(new SelctionListItem(10008, arg.Dictionary.Text("7306")));
					break;
			}
			return sList;
		}

        [DtmFunctionAttribute("")]
        [UsedVariables("")]
        public void PostEditT6xAddress(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
        {
            // PostEditT6xAddress runs after T6xAddress is edited and copies the new value into
            // each EB block.
            int radAddr = arg.Variables.GetVariable("T6xAddress").ValueInt;
            // All four EB blocks receive the same address, and their serial numbers are reset to
            // 0.
            for (int i = 1; i <= 4; i++)
            {
                // The three-argument GetVariable addresses the variable of EB block i, for i from
                // 1 to 4.
                arg.Variables.GetVariable("EbSensorAddress", "EB", i).ValueInt = radAddr;
                arg.Variables.GetVariable("EbSensorAddress", "EB", i).SetOfflineChanged();
                arg.Variables.GetVariable("EbSensorSerialnumber", "EB", i).ValueInt=0;
                arg.Variables.GetVariable("EbSensorSerialnumber", "EB", i).SetOfflineChanged();
            }
        }
        [DtmFunctionAttribute("")]
        [UsedVariables("")]
        public void PostReadInputNo(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
        {
            // Only 170611 converts here. On other device types, T6xInputNo and T6xAddress are left
            // as they are.
            if (isPradRStandalone(arg))
            {
                int selEbVal = arg.Variables.GetVariable("EbValueSel", "EB", 1).ValueInt;
                // This is the inverse of the mapping in PostEditT6xInputNo. For example,
                // EbValueSel 5..8 gives (4..7)/4+1 = 2, using integer division. The value 1 maps
                // to input 1 and 12 maps to input 3.
                arg.Variables.GetVariable("T6xInputNo").ValueInt = ((selEbVal - 1) / 4)+1;
                // The derived values are marked allDataLoaded through Status, whereas the
                // post-edit handlers mark their writes with SetOfflineChanged.
                arg.Variables.GetVariable("T6xInputNo").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                // The address is read from EB block 1 only. PostEditT6xAddress writes the same
                // address to all four blocks, so block 1 stands for them.
                arg.Variables.GetVariable("T6xAddress").ValueInt = arg.Variables.GetVariable("EbSensorAddress", "EB", 1).ValueInt;
                arg.Variables.GetVariable("T6xAddress").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
        }
        [DtmFunctionAttribute("")]
        [UsedVariables("")]
        public void PostEditT6xInputNo(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
        {
            // selEbVal holds the input number, 1 to 3 as offered by T6xInputList, not an
            // EbValueSel code.
            int selEbVal = arg.Variables.GetVariable("T6xInputNo").ValueInt;
            for (int i = 1; i <= 4; i++)
            {
                // Each input takes four consecutive EbValueSel codes. For example, T6xInputNo 2
                // gives EB 1..4 the values 5, 6, 7 and 8. PostReadInputNo reverses this mapping.
                arg.Variables.GetVariable("EbValueSel", "EB", i).ValueInt = ((selEbVal - 1) * 4) + i;
                arg.Variables.GetVariable("EbValueSel", "EB", i).SetOfflineChanged();
            }
        }

        [DtmFunctionAttribute("")]
        [UsedVariables("")]
        public SelectionList T6xInputList(DtmMethodArgument arg)
        {
            SelectionList sList = new SelectionList();
            // The codes 1 to 3 are the T6xInputNo values that PostEditT6xInputNo expands into
            // EbValueSel codes. The label keys are not in code order.
            sList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("author_sId_53")));
            sList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("author_sId_55")));
            sList.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("author_sId_54")));
            return sList;
        }


        /// <summary>
        /// Returns the scan range as "start;end".
        /// </summary>
        public override string GetScanRange(DtmMethodArgument arg)
        {
            // Without both HART scan variables, T6x devices fall back to 0..15. Radio receivers
            // always scan addresses 1..6, which matches RadioAddressList.
            string scanRange = "0;15";
            // The HART values are joined as their text values. For example, start "3" and end "9"
            // give "3;9".
            if (arg.Context.DeviceTypeId == "170610" || arg.Context.DeviceTypeId == "170620")
            {
                InstanceVariable hartScanAddrStart = arg.Variables.GetVariable("HartScanAddrStart");
                InstanceVariable hartScanAddrEnd = arg.Variables.GetVariable("HartScanAddrEnd");
                if (hartScanAddrStart != null && hartScanAddrEnd != null)
                    scanRange = hartScanAddrStart.ValueStr + ";" + hartScanAddrEnd.ValueStr;
            }
            // This check comes after the T6x branch and applies to different ids, so each device
            // type gets exactly one range rule.
            if (arg.Context.DeviceTypeId == "170611" || arg.Context.DeviceTypeId == "170621")
                scanRange = "1;6";
            return scanRange;
        }

        public override string ResetInformationXml(string resetType, DtmContext context)
        {
            // The parsed value is not used, but int.Parse still throws FormatException or
            // OverflowException when resetType is not an integer, so this line acts as a validity
            // check before the XML is built.
            int resetTypeInt = int.Parse(resetType);
            // Only the id varies. For resetType "6" the result is <reset id="6" blockNr="1"
            // blockSel="0"/>, which ResetQuestionText parses back to 6.
            return String.Format("<reset id=\"{0}\" blockNr=\"1\" blockSel=\"0\"/>", resetType);
        }

        [DtmFunctionAttribute("")]
        [UsedVariables("")]
        public override SelectionList ResetAuswahl(DtmMethodArgument arg)
        {
            // The offered codes 1, 1000 and 6 match the cases in ResetQuestionText, and entries
            // are listed in the order they are added.
            SelectionList sList = new SelectionList();

            sList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("4550"))); // Istwertkorrektur zurücksetzen [4550] "Rücksetzen der Istwert-Korr." 
            // Reset code 1000 is offered only on T6x devices. ResetQuestionText handles it.
            if (this.isPradT6x(arg))
                sList.Items.Add(new SelctionListItem(1000, arg.Dictionary.Text("7349"))); // Eingang-/Adressenauswahl zurücksetzen 
            sList.Items.Add(new SelctionListItem(6, arg.Dictionary.Text("179"))); // Werkskalibrierung [179] "Werkskalib." 
            return sList;
        }

        public override string ResetQuestionText(string resetInfo, InstanceVariables devData, TextProvider dictionary, DtmContext context)
        {
            XmlDocument resetXml = new XmlDocument();
            // LoadXml throws XmlException if resetInfo is not well-formed XML, and a missing or
            // non-numeric id makes int.Parse throw.
            resetXml.LoadXml(resetInfo);
            // The id comes from ResetInformationXml. Ids that have no case here produce an empty
            // question text.
            int resetType = int.Parse(resetXml.DocumentElement.GetAttribute("id"));
            string questionText = "";
            // For example, id "6" selects dictionary text "180", and id 1000 selects "7366". Any
            // other id keeps the empty string.
            switch (resetType)
            {
                case 1000:
                    questionText = dictionary.Text("7366"); //"Soll die Eingang-/Adressenauswahl wirklich zurück gesetzt werden?" 
                    break;
                case 1:
                    questionText = dictionary.Text("6122"); //"Soll die Istwertkorrektur wirklich zurück gesetzt werden?" 
                    break;
                case 6:
                    questionText = dictionary.Text("180"); //"Soll die Werkskalibrierung wirklich durchgeführt werden?" 
                    break;
            }
            return questionText;
        }

        public override bool CheckAutomaticUploadRequired(DtmContext context, InstanceVariables variables, XmlElement dyndata)
        {
            // Only a response without a communication error is compared. If dyndata is null or has
            // an error, no upload is triggered.
            if (dyndata != null && dyndata.GetAttribute("commError") == "0")
            {
                // The path is relative to dyndata, so it needs an SB_001 child element holding a
                // CHANGECOUNTER_EB element.
                XmlElement resp = dyndata.SelectSingleNode("SB_001/CHANGECOUNTER_EB") as XmlElement;
                InstanceVariable fileNewCounter = variables.GetVariable("ChangeCounterEb");
                // An upload is required only when the device's EB change counter has a valid
                // status ("0") and its text differs from the counter in the loaded data. A missing
                // node or variable never triggers an upload.
                if (resp != null && fileNewCounter != null &&
                    resp.GetAttribute("valueStr") != fileNewCounter.ValueStr &&
                    resp.GetAttribute("status") == "0")
                    return true;
            }
            return false;
        }
	}
}
