/*
 * Takes the raw ProbeFlex_Type value and gives a yes/no answer for each probe group, builds two
 * selection lists from dictionary texts, and moves an imported variable set (importP2) onto the
 * current variables. ImportInstanceDataP2 makes a working set from arg.Variables and corrects its
 * device unit. It then loads a conversion XML through LoadConversion and, for each target
 * variable, finds the matching Parameter nodes and pulls values from importP2 by their G2Name. A
 * value is either copied straight across or passed to SpecialImport, which remaps codes by source
 * variable ID and hands table variables to SpecialImportArray. The probe predicates share no
 * state. Each one reads ProbeFlex_Type on every call.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public partial class P3PulsFlexFunctions : ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions
	{
		/// <summary>
		/// Returns true only when IsFlexRevision2 holds and the probe type is one of the six listed
		/// members. When the revision check fails, ProbeFlex_Type is not read at all and the result
		/// is false.
		/// </summary>
		[UsedFunctions("IsFlexRevision2")]
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeCable_dia_4mmVisible(DtmMethodArgument arg)
		{
			bool res = false;
			if( IsFlexRevision2(arg) )
			{
				// The stored integer is cast straight to the enum. An integer that matches none of
				// the case labels falls through the switch and leaves res false.
				P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
				switch(variable)
				{
					case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Rod_dia_8mm:
					case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_2mm_CW:
					case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_2mm_GW:
					case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_CW:
					case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_GW:
					case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm:
						res =  true;
						break;
				}
			}
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		[UsedFunctions("")]
		public virtual bool IsProbeTypeGroup2(DtmMethodArgument arg)
		{
			// Group2 to Group14 each test for their own fixed set of member names, and no name
			// appears in more than one of them. A type can still answer false to all of them.
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			switch(variable)
			{
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Rod_dia_16mm:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_6mm_solids_GW:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_11mm_coated_GW:
					res = true;
					break;
			}
			return res;
		}

// ********************************************************************************
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeGroup3(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_solids_GW || variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_6mm_coated_GW )
				res = true;
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		[UsedFunctions("")]
		public virtual bool IsProbeTypeGroup4(DtmMethodArgument arg)
		{
			// Group4 lists the _HT variants of its rod and cable sizes. Group5 lists the same
			// sizes with the _HT_Ref suffix.
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			switch(variable)
			{
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Rod_dia_16mm_HT:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_2mm_CW_HT:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_2mm_GW_HT:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_CW_HT:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_GW_HT:
					res = true;
					break;
			}
			return res;
		}


		// ********************************************************************************
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeGroup5(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			switch(variable)
			{
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Rod_dia_16mm_HT_Ref:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_2mm_CW_HT_Ref:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_2mm_GW_HT_Ref:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_CW_HT_Ref:
				case ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_GW_HT_Ref:
					res = true;
					break;
			}
			return res;
		}

// ********************************************************************************
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeGroup6(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Rod_dia_8mm_hygienic )
				res = true;
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		[UsedFunctions("")]
		public virtual bool IsProbeTypeGroup7(DtmMethodArgument arg)
		{
			// Group6 to Group14 each match exactly one member with a single equality test instead
			// of a switch.
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Rod_dia_10mm_coated )
				res = true;
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		[UsedFunctions("")]
		public virtual bool IsProbeTypeGroup8(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Rod_dia_12mm )
				res = true;
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		[UsedFunctions("")]
		public virtual bool IsProbeTypeGroup9(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Cable_dia_4mm_coated_GW )
				res = true;
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedFunctions("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeGroup10(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Coax_dia_21x8mm )
				res = true;
			return res;
		}

// ********************************************************************************
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeGroup11(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Coax_dia_42x16mm )
				res = true;
			return res;
		}

// ********************************************************************************
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeGroup12(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Coax_dia_42x16mm_HT )
				res = true;
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedVariables("ProbeFlex_Type")]
		[UsedFunctions("")]
		public virtual bool IsProbeTypeGroup13(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Coax_dia_42x16mm_HT_Ref )
				res = true;
			return res;
		}

// ********************************************************************************
		[DtmFunction("")]
		[UsedFunctions("")]
		[UsedVariables("ProbeFlex_Type")]
		public virtual bool IsProbeTypeGroup14(DtmMethodArgument arg)
		{
			bool res = false;
			P3PulsFlexFunctions.ProbeTypesFlex variable = (P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt;
			if( variable == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions.ProbeTypesFlex.Coax_dia_21x6mm_HT )
				res = true;
			return res;
		}

		// ********************************************************************************
		// ********************************************************************************
		// ********************************************************************************
		
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("Liste für die bekannten Eigenschaften des oberen Mediums (bei Trennschicht)")]
		[DDExportableList()]
		public SelectionList ERCharacteristicsList(DtmMethodArgument arg)
		{
			// Always returns exactly two entries, with keys "0" and "1". Their display texts are
			// looked up in arg.Dictionary.
			SelectionList returnValue = new SelectionList(); 
			returnValue.Items.Add( new SelctionListItem("0",arg.Dictionary.Text("staff_sId_120104_163400")));
			returnValue.Items.Add( new SelctionListItem("1",arg.Dictionary.Text("staff_sId_120104_163446")));
			return returnValue;
		}
		
		// ********************************************************************************
		
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("Liste für die bekannten Eigenschaften des oberen Mediums (bei Trennschicht)")]
		[DDExportableList()]
		public SelectionList EndOfProbeDecissionMode_ModeList(DtmMethodArgument arg)
		{
			SelectionList returnValue = new SelectionList(); 
			// The list has two fixed entries. A third entry with key "2" is added only when
			// IsNotSIL returns true, so callers see either two or three items.
			returnValue.Items.Add( new SelctionListItem("0",arg.Dictionary.Text("31164")));
			returnValue.Items.Add( new SelctionListItem("1",arg.Dictionary.Text("31310")));
			if( IsNotSIL(arg) )
				returnValue.Items.Add( new SelctionListItem("2",arg.Dictionary.Text("staff_sId_533")));
			return returnValue;
		}

		// ********************************************************************
		
		[UsedFunctions("UnitList.GetUnitCodeFromHart,ImportDeviceUnitCorrection,LoadConversion,SpecialImport")]
		[UsedVariables("DeviceUnit,SubDeviceType")]
		[DtmFunction("")]
		protected InstanceVariables ImportInstanceDataP2( InstanceVariables importP2, DtmMethodArgument arg )
		{			
			// Serializing arg.Variables and deserializing the result gives the working set iv.
			// Every later write goes to iv, and iv is the return value.
			InstanceVariables iv = InstanceVariables.DeSerialize(arg.Variables.Serialize());
			
			// Converts the imported DeviceUnit integer through GetUnitCodeFromHart, then applies
			// it to iv in string form. This happens before the mapping loop, so the loop can still
			// overwrite DeviceUnit if the conversion file maps it.
			string deviceUnit = UnitList.GetUnitCodeFromHart(importP2.GetVariable("DeviceUnit").ValueInt,arg.Context).ToString();
			this.ImportDeviceUnitCorrection(iv,arg,"DeviceUnit",deviceUnit);

			string subDeviceType = arg.Variables.GetVariable("SubDeviceType").ValueStr;
			
			// If LoadConversion returns null because the file is missing or unreadable, the whole
			// loop is skipped. iv then comes back with only the device-unit correction applied.
			System.Xml.XmlDocument conv = LoadConversion(arg.Context);
			
			if( conv != null )
			{
				foreach( InstanceVariable ivmy in iv.Variables)
				{
					string varnameINFVEGA = ivmy.ID;
					string varnameImport = "";
					int SpecialImportFunction = 0;
					// Selects every Parameter whose G3Name equals the target variable's ID. With
					// zero matches the target keeps its value. With several matches they run in
					// document order, so a later node overwrites what an earlier one wrote.
					System.Xml.XmlNodeList nl = conv.SelectNodes("VVO2/Parameters/Parameter[@G3Name=\""+varnameINFVEGA+"\"]");
					foreach(System.Xml.XmlElement nleIm in nl)
					{
						varnameImport = nleIm.GetAttribute("G2Name");
						InstanceVariable ivim = importP2.GetVariable(varnameImport);
						// A SpecialImportFunction of 0 means a plain copy of ValueStr and Status.
						// Any other parsed value sends the pair to SpecialImport instead.
						SpecialImportFunction = DtmMethodsBase.IntParse(nleIm.GetAttribute("SpecialImportFunction"));
						// A G2Name that importP2 does not resolve gives null, and that node is
						// ignored.
						if( ivim != null )
						{
							if( SpecialImportFunction == 0 )
							{
								ivmy.ValueStr = ivim.ValueStr;
								ivmy.Status = ivim.Status;
							}
							else
							{
								SpecialImport(ivim, ivmy, importP2, arg);
							}
							// Runs after either copy path. An import status of invalidModified
							// becomes validModified on the target, even when SpecialImport
							// deliberately left the value unchanged.
							if (ivim.Status == InstanceVariables.InstanceDataStatusTypes.invalidModified )
								ivmy.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
						}
					}
				}
			}
			return iv;
		}
		
// ********************************************************************************

		[DtmFunction("")]
		[UsedVariables("SubDeviceType,DeviceUnit,TubeDiameterUnit")]
		[UsedFunctions("UnitConversionTable.ConvertUnit,UnitList.GetUnitCodeFromHart")]
		private bool SpecialImport(ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable ivOld,ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable ivNew,ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables importP2, DtmMethodArgument arg)
		{
			// Always returns true. Any exception thrown inside the switch is caught, and the code
			// falls back to a plain copy of ValueStr and Status.
			try
			{
				ZalvarenSubDeviceId vd;
				int units_device;
				int units_p2;
				double dValue2;
				int valueSrcL;
				int valueDstL=0;
				int valueSrcS;
				int valueDstS=0;
				int valueSrc;
				int valueDst=0;
				int valueSrc1;
				int valueDst1=0;
				int valueSrc0;
				int valueDst0=0;
				int valueSrc2;
				int valueDst2=0;
				int valueSrc3;
				int valueDst3=0;
				int valueSrc4;
				int valueDst4=0;

				// The switch keys on ivOld.ID, which is the import-side name, not the target's ID.
				// The same conversion entry can therefore map to a different target name.
				switch(ivOld.ID)
				{
					// Four bus-dependent copies follow. PaSkalFormat and PaTbOffset are copied
					// only for the pb bus, ScalingFormat only when the bus is not pb, and
					// FfTbOffset only for ff. An empty source string or the wrong bus writes
					// nothing, so the target keeps its value and status.
					case "PaSkalFormat":
						vd = new ZalvarenSubDeviceId( importP2.GetVariable( "SubDeviceType").ValueStr);
						if(ivOld.ValueStr != "" &&( vd.BusType == ZalvarenSubDeviceId.BusTypes.pb )) 
						{
							ivNew.ValueStr = ivOld.ValueStr;
							ivNew.Status = ivOld.Status;
						}
						break;
					case "ScalingFormat":
						vd = new ZalvarenSubDeviceId( importP2.GetVariable( "SubDeviceType").ValueStr);
						if(ivOld.ValueStr != "" && ( vd.BusType != ZalvarenSubDeviceId.BusTypes.pb ))
						{
							ivNew.ValueStr = ivOld.ValueStr;
							ivNew.Status = ivOld.Status;
						}
						break;
					case "FfTbOffset":
						vd = new ZalvarenSubDeviceId( importP2.GetVariable( "SubDeviceType").ValueStr);
						if(ivOld.ValueStr != "" && ( vd.BusType == ZalvarenSubDeviceId.BusTypes.ff ))
						{
							ivNew.ValueStr = ivOld.ValueStr;
							ivNew.Status = ivOld.Status;
						}
						break;
					case "PaTbOffset":
						vd = new ZalvarenSubDeviceId( importP2.GetVariable( "SubDeviceType").ValueStr);
						if(ivOld.ValueStr != "" && ( vd.BusType ==  ZalvarenSubDeviceId.BusTypes.pb) )
						{
							ivNew.ValueStr = ivOld.ValueStr;
							ivNew.Status = ivOld.Status;
						}
						break;
					// Shifts the code down by a fixed offset: CurrentMinSel by 1 and CurrentMaxSel
					// by 3. For example, a source value of 4 becomes 3 for CurrentMinSel and 1 for
					// CurrentMaxSel. There is no range check.
					case "CurrentMinSel":
						ivNew.ValueInt = ivOld.ValueInt - 1;
						ivNew.Status = ivOld.Status;
						break;
					case "CurrentMaxSel":
						ivNew.ValueInt = ivOld.ValueInt - 3;
						ivNew.Status = ivOld.Status;
						break;
					// Maps 1→0, 2→5, 3→6, and both 4 and 5 to 3. Any other source value yields 0,
					// because valueDstL starts at 0. The status is copied in every case.
					case "VesselLiquidSel":
						valueSrcL = ivOld.ValueInt;

						switch(valueSrcL)
						{
							case 1:
								valueDstL = 0;
								break;
							case 2:
								valueDstL = 5;
								break;
							case 3:
								valueDstL = 6;
								break;
							case 4:
								valueDstL = 3;
								break;
							case 5:
								valueDstL = 3;
								break;
						}

						ivNew.ValueInt = valueDstL;

						ivNew.Status = ivOld.Status;
						break;
					// Maps 1→0 and 2→1. Every other value also becomes 0 through the initial value
					// of valueDstS.
					case "VesselSolidSel":
						valueSrcS = ivOld.ValueInt;

						switch(valueSrcS)
						{
							case 1:
								valueDstS = 0;
								break;
							case 2:
								valueDstS = 1;
								break;
						}
						ivNew.ValueInt = valueDstS;
						ivNew.Status = ivOld.Status;
						break;
					// Converts the diameter from the import's TubeDiameterUnit into the import's
					// DeviceUnit. Both units are read from importP2, not from iv.
					case "TubeDiameter":
						units_device = importP2.GetVariable( "DeviceUnit").ValueInt;
						units_p2 = importP2.GetVariable( "TubeDiameterUnit").ValueInt;
						dValue2 = UnitConversionTable.ConvertUnit(ivOld.ValueDbl, units_p2, units_device);
						ivNew.ValueDbl = dValue2;
						ivNew.Status = ivOld.Status;
						break;
					// Writes nothing, so the target keeps its existing value and status. This
					// differs from the default branch, which copies.
					case "DeviceType":
						break;

					// Maps 33→0 and 35→1. Every other code becomes 0.
					case "CurrentModeSel":
						valueSrc = ivOld.ValueInt;
						
						switch(valueSrc)
						{
							case 33:
								valueDst = 0;
								break;
							case 35:
								valueDst = 1;
								break;
						}
						ivNew.ValueInt = valueDst;

						ivNew.Status = ivOld.Status;
						break;
					// Copies the scalar string and status first, then copies element by element
					// through SpecialImportArray. LinTabY follows the same two steps.
					case "LinTabX":
						ivNew.ValueStr = ivOld.ValueStr;
						ivNew.Status = ivOld.Status;
						this.SpecialImportArray(ivOld, ivNew, importP2, arg);
						break;
					case "LinTabY":
						ivNew.ValueStr = ivOld.ValueStr;
						ivNew.Status = ivOld.Status;
						this.SpecialImportArray(ivOld, ivNew, importP2, arg);
						break;
					// Maps 1→2, 2→3, 5→1 and 6→0. Unlisted codes such as 3 or 4 become 0.
					case "CurrentFailureModeSel":
						valueSrc1 = ivOld.ValueInt;
						
						switch(valueSrc1)
						{
							case 1:
								valueDst1 = 2; 
								break;
							case 2:
								valueDst1 = 3; 
								break;
							case 5:
								valueDst1 = 1; 
								break;
							case 6:
								valueDst1 = 0; 
								break;
						}
						ivNew.ValueInt = valueDst1;

						ivNew.Status = ivOld.Status;
						break;

					// Swaps 0 and 1. Any other value becomes 0.
					case "ApplicationTypeSel":
						valueSrc0 = ivOld.ValueInt;
						
						switch(valueSrc0)
						{
							case 0:
								valueDst0 = 1;
								break;
							case 1:
								valueDst0 = 0;
								break;
						}
						ivNew.ValueInt = valueDst0;

						ivNew.Status = ivOld.Status;
						break;

					// Shifts 1, 2 and 3 down by one to 0, 1 and 2. Values outside that range
					// become 0. MediumSolidSel below uses the same table.
					case "MediumLiquidSel":
						valueSrc2 = ivOld.ValueInt;
						
						switch(valueSrc2)
						{
							case 1:
								valueDst2 = 0;
								break;
							case 2:
								valueDst2 = 1;
								break;
							case 3:
								valueDst2 = 2;
								break;
						}
						ivNew.ValueInt = valueDst2;

						ivNew.Status = ivOld.Status;
						break;

					case "MediumSolidSel":
						valueSrc3 = ivOld.ValueInt;
						
						switch(valueSrc3)
						{
							case 1:
								valueDst3 = 0;
								break;
							case 2:
								valueDst3 = 1;
								break;
							case 3:
								valueDst3 = 2;
								break;
						}
						ivNew.ValueInt = valueDst3;

						ivNew.Status = ivOld.Status;
						break;

					// These unit variables are copied as strings first. For the pb bus with a
					// non-empty source, ValueInt is then overwritten with GetUnitCodeFromHart of
					// the source integer.
					case "PaPrimaryValueUnit":
					case "PaSecondaryValue1Unit":
					case "PaSecondaryValue2Unit":
					case "DeviceUnit":
					case "PaFbOutScaleUnit":
						
						vd = new ZalvarenSubDeviceId( importP2.GetVariable( "SubDeviceType").ValueStr);
						ivNew.ValueStr = ivOld.ValueStr;
						ivNew.Status = ivOld.Status;

						if(ivOld.ValueStr != "" && ( vd.BusType == ZalvarenSubDeviceId.BusTypes.pb) )
						{
							ivNew.ValueInt = UnitList.GetUnitCodeFromHart(ivOld.ValueInt,arg.Context);
						}
						break;
					// Copies first, then remaps only for the pb bus with a non-empty source: 0→10,
					// 1→1, 2→2, 6→7 and 7→6. Any other code, such as 3, is written as 0, replacing
					// the copied value.
					case "DisplayValueSel":
						ivNew.ValueStr = ivOld.ValueStr;
						ivNew.Status = ivOld.Status;
						vd = new ZalvarenSubDeviceId( importP2.GetVariable( "SubDeviceType").ValueStr);
						if(ivOld.ValueStr != "" && ( vd.BusType == ZalvarenSubDeviceId.BusTypes.pb) )
						{
							valueSrc4 = ivOld.ValueInt;

							switch(valueSrc4)
							{
								case 0:
									valueDst4 = 10;
									break;
								case 1:
									valueDst4 = 1;
									break;
								case 2:
									valueDst4 = 2;
									break;
								case 6:
									valueDst4 = 7;
									break;
								case 7:
									valueDst4 = 6;
									break;
							}
							ivNew.ValueInt = valueDst4;
						}
						break;
					// An ID not listed above gets a plain copy of the string value and status.
					default:
						ivNew.ValueStr = ivOld.ValueStr;
						ivNew.Status = ivOld.Status;

						break;
				}
			}
			catch
			{
				// The fallback copy for any exception. It can overwrite a partial result that a
				// case had already written.
				ivNew.ValueStr = ivOld.ValueStr;
				ivNew.Status = ivOld.Status;
			}
			return true;
		}
		
// ********************************************************************************
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("")]
		private bool SpecialImportArray(ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable ivOld,ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable ivNew,ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables importP2, DtmMethodArgument arg)
		{
			// Always returns true. It acts only when both variables are InstanceVariableArray;
			// otherwise it changes nothing.
			bool successCNLImport = true;

			if((ivOld is ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray) && (ivNew is ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray))
			{
				InstanceVariableArray ivaOld = ivOld as InstanceVariableArray;
				InstanceVariableArray ivaNew = ivNew as InstanceVariableArray;
				
				int ivcAOld = ivaOld.Variables.Count;
				int ivcBOld = ivaNew.Variables.Count;
				
				// Iterates over the target's length. Source elements beyond that length are
				// ignored, and target elements with no source element are cleared. For example, a
				// 3-element source and a 5-element target copy indices 0 to 2 and clear indices 3
				// and 4.
				for(int j = 0; j < ivcBOld; j++)
				{
					if(j < ivcAOld)
					{
						ivaNew.Variables[j].ValueStr = ivaOld.Variables[j].ValueStr;
						ivaNew.Variables[j].Status = ivaOld.Variables[j].Status;
					}
					else
					{
						// A cleared element gets an empty string and invalidModified status. This
						// marks it as changed but not valid.
						ivaNew.Variables[j].ValueStr = "";
						ivaNew.Variables[j].Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
					}
				}
			}
			
			return successCNLImport;
		}

		[UsedFunctions("")]
		[UsedVariables("")]
		[DtmFunction("")]
		public System.Xml.XmlDocument LoadConversion(DtmContext context)
		{  
			// Builds the file name by replacing every "23" in DtmFamily with "3". For example, a
			// family "X23" loads XML/Conversion_X3.xml under DtmPath.
			String competeFamilyString = context.DtmFamily.Replace("23","3");
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, external resources such as DTDs referenced by the file are not
			// fetched while it loads.
			doc.XmlResolver = null;
			try
			{
				doc.Load(System.IO.Path.Combine(context.DtmPath,System.IO.Path.Combine("XML","Conversion_" + competeFamilyString + ".xml")));
 
			}
			catch(System.Exception ex)
			{
				// Any load or parse failure returns null. ImportInstanceDataP2 treats null as
				// having no conversion rules.
				String strEx = ex.Message;
				return null;
			}
			return doc;
		}


	}
}
