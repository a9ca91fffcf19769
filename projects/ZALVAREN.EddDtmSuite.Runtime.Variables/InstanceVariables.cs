using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace ZALVAREN.EddDtmSuite.Runtime.Variables
{
	//**********************************************************************************
	/// <summary>
	/// Summary description for InstanceVariables.
	/// </summary>
	[System.Serializable ()]
	public class InstanceVariables
	{
		// can't be internalized because of XmlSerializer
		public enum StorageState { transient, persistent }
		/// <summary>
		/// The values are ranks that BuildDatasetStatus compares, and they are written to XML by
		/// name. Renumbering changes the derived dataset status, and renaming breaks stored files.
		/// </summary>
		public enum InstanceDataStatusTypes { defaultData =1 , validModified = 2, allDataLoaded = 3, invalidModified = 4 }
		public enum InstanceDataTypes { Int, Real, Ascii, Bool, DateTime, IpAddress, Version, BinHex, Special }

		/// <summary>
		/// SB is 0 and the rest count up to CB = 9. StringToBlockTypes never returns SB.
		/// </summary>
		public enum BlockTypes  { none = -1, SB = 0, EB, FB, AB, LT, PB, MB, FFB, TB, CB };
		public enum UploadStateInfo {legacyDataset =-1, noUpload = 0, partialUpload = 1, standardUpload =2};
		// Selection values of CommunicationHardwareSel and HartCommunication.
		public enum HwCommSelections { cHwBt5600 = 8, cHwPort = 9, cHwUsb = 12 }
		public enum HartCommSel { cHartDisabled = 0, cHartPrim = 1 }
		

		// Datasets created using SBS2/SBS1 devices, will not contain this attribute -  for compatibility reasons we assigned a negative value!
		
		
		int persistent;
		int dataSetState;
		int modifiedInDevice;
		InstanceDataStatusTypes provDataSetState;
		int uploadState;

		[XmlArrayItemAttribute(typeof(InstanceVariable))]
		[XmlArrayItemAttribute(typeof(InstanceVariableArray))]
		public InstanceVariableCollection Variables;
		[XmlArrayItemAttribute(typeof(BlockGroup))]
		public BlockGroups Groups;
		
	//**********************************************************************************
	/// <summary>
	/// Constructor
	/// </summary>
		public InstanceVariables()
		{
			Variables = new InstanceVariableCollection ();
			persistent = (int) StorageState.transient;
			dataSetState = (int) InstanceDataStatusTypes.defaultData;
			modifiedInDevice = 0;
			// Groups are matched to the source by position in Merge, so the block groups of both
			// sets must be created in the same order. This constructor leaves Groups empty, so
			// until groups are added Merge walks no blocks.
			Groups = new BlockGroups();
			// Only this constructor sets provDataSetState to allDataLoaded. The other constructor
			// leaves it at the enum default of 0, which no named member has.
			provDataSetState = InstanceDataStatusTypes.allDataLoaded;
			// A negative upload state marks a dataset with no UploadState attribute. The
			// XmlSerializer keeps this value when the attribute is absent on load.
			uploadState = (int) UploadStateInfo.legacyDataset;
		}
	//**********************************************************************************
	/// <summary>
	/// Constructor
	/// </summary>
		public InstanceVariables(bool initializeGroups)
		{
			Variables = new InstanceVariableCollection ();
			persistent = (int) StorageState.transient;
			dataSetState = (int) InstanceDataStatusTypes.defaultData;
			modifiedInDevice = 0;
			uploadState = (int) UploadStateInfo.legacyDataset;
			Groups = new BlockGroups();
			if(initializeGroups)
			{
				// The order here is the group index order that Merge relies on. It follows the
				// BlockTypes enum (SB=0 ... CB=9), not the table in StringToBlockTypes.
				Groups.Add (new BlockGroup ("SB"));
				Groups.Add (new BlockGroup ("EB"));
				Groups.Add (new BlockGroup ("FB"));
				Groups.Add (new BlockGroup ("AB"));
				Groups.Add (new BlockGroup ("LT"));
				Groups.Add (new BlockGroup ("PB"));
				Groups.Add (new BlockGroup ("MB"));
				Groups.Add (new BlockGroup ("FFB"));
				Groups.Add (new BlockGroup ("TB"));
				Groups.Add (new BlockGroup ("CB"));
			}
		}
			
		#region Properties
		//**********************************************************************************
		[XmlAttributeAttribute]
		public int Persistent
		{
			get { return persistent; }
			set { persistent = value; }
		}
		//**********************************************************************************
		/// <summary>
		/// DataSetState
		/// </summary>
		[XmlAttributeAttribute]
		public int DataSetState
		{
			get { return dataSetState; }
			set { dataSetState = value; }
		}
		//**********************************************************************************
		[XmlAttributeAttribute]
		public int ModifiedInDevice
		{
			get { return modifiedInDevice; }
			set { modifiedInDevice = value; }
		}
		//**********************************************************************************
		[XmlAttributeAttribute]
		public int UploadState
		{
			get { return uploadState; }
			set { uploadState = value; }
		}
		//**********************************************************************************
		/// <summary>
		/// ProvDataSetState
		/// </summary>
		[XmlIgnoreAttribute ()]
		public InstanceDataStatusTypes ProvDataSetState
		{
			get { return provDataSetState; }
			set { provDataSetState = value; }
		}

		#endregion
		//**********************************************************************************
		//**********************************************************************************
		//**********************************************************************************
		public InstanceVariable GetVariable (string name)
		{
			return this.Variables.GetItemByID (name);
		}

		//**********************************************************************************
		/// <summary>
		/// Overloading of GetVariable()
		/// 
		/// if the Block was created the variable is searched in there
		/// </summary>
		public InstanceVariable GetVariable (string name, string blockType, int blockNo)
		{
			if (blockType == null)
				return this.Variables.GetItemByID (name);

			// An empty or "none" block type means a parameter outside any block, held in the
			// top-level list.
			if (blockType == "none" || blockType == "")
				return this.Variables.GetItemByID (name);

			BlockGroup group = Groups.GetItemByType (blockType);
			if (group != null)
			{
				// Blocks are keyed by the decimal text of blockNo, e.g. 3 becomes "3". A stored
				// number with leading zeros would not match.
				Block b = group.Blocks.GetItemByName (blockNo.ToString ());
				if (b != null)
				{
					return b.Variables.GetItemByID (name); 
				}
				else
				{
					return null;
				}
			}
			else
			{
				// An unknown group type asserts in debug builds and returns null in release
				// builds.
				System.Diagnostics.Debug.Assert (false, "Parameter:" + name + " / Undefined BlockGroup:" + blockType);
				return null;
			}
		}
		
		public InstanceVariable GetVariable (string name, string blockType, int blockNo, int arrayIndex)
		{
			InstanceVariableArray arrVar = this.GetVariable (name, blockType, blockNo) as InstanceVariableArray;
			if (arrVar == null)
				return null;

			// Element IDs are the array ID with the index appended, e.g. "Par" and 2 give "Par2".
			// IDs ending in digits can collide, since "Par1" with 2 and "Par" with 12 both give
			// "Par12".
			return arrVar.Variables.GetItemByID (name + arrayIndex.ToString());
		}

		//**********************************************************************************
		//**********************************************************************************
		//**********************************************************************************
		/// <summary>
		/// Overloading of Merge()
		/// </summary>
		/// <param name="data">The new data</param>
		public  bool Merge (InstanceVariables data)
		{
			// Defaults are: overwrite everything, drop parameters not in data, and copy the
			// dataset state, including offline-modified parameters.
			return Merge (data, true, true, true, false);
		}
		//**********************************************************************************
		// Merge the variables of the device new loaded 
		// into the global variables
		//**********************************************************************************
		/// <param name="data">The new data</param>
		/// <param name="overwriteExisting">Overwrite existing parameters with new ones</param>
		/// <param name="removeDataNotInSrc">Remove parameters not available anymore</param>
		/// <param name="copyGlobalState">Copy information about dataset</param>
		/// <param name="excludeModifiedState">Overwrite offline modified parameters</param>
		public  bool Merge (InstanceVariables data, bool overwriteExisting, bool removeDataNotInSrc, bool copyGlobalState, bool excludeModifiedState)
		{
			// Merging a set into itself would replace and remove entries in the list it is
			// enumerating, so it returns early.
			if (this == data)
				return true;

			MergeParameters (data.Variables, this.Variables, overwriteExisting, removeDataNotInSrc, excludeModifiedState);
					
			// Groups are paired by index, not by BlockType. A group in data at index i merges into
			// this set's group i whatever its type. Source groups beyond this set's count are
			// ignored.
			for (int i = 0; i < Groups.Count; i ++)
			{
				if (i < data.Groups.Count)
				{

					foreach (Block b in data.Groups[i].Blocks)
					{
						Block destBlock = Groups[i].Blocks.GetItemByName (b.BlockNo);
						if (destBlock == null) 
						{
							// BlockNo must be a decimal integer string, or int.Parse throws
							// FormatException. Any blocks already merged stay merged and the
							// global state is not copied.
							destBlock = new Block (int.Parse (b.BlockNo));
							Groups[i].Blocks.Add (destBlock);
							destBlock.BlockType = b.BlockType;
						}
						// The destination keeps references to the source variables, so this set
						// and data share the same InstanceVariable objects after the merge.
						MergeParameters (b.Variables, destBlock.Variables, overwriteExisting, removeDataNotInSrc, excludeModifiedState);
					}
				}
			}
			
			//--------   copy GlobalState Infos	--------------------------------------------------------
			if (copyGlobalState)
			{
				// DataSetState goes through the property. The other three fields are assigned
				// directly. ModifiedInDevice is not copied.
				Persistent 			= data.Persistent;
				DataSetState 		= data.DataSetState;
				provDataSetState 	= data.provDataSetState;
				uploadState 		= data.uploadState;
			}
			return true;
		}
		//**********************************************************************************
		/// <param name="varListSrc">Source from which the data shall be merged</param>
		/// <param name="varListDest">Destination in which source shall be inserted</param>
		/// <param name="overwriteExisting">Overwrite existing parameters with source ones</param>
		/// <param name="removeDataNotInSrc">Remove parameters not available in source anymore</param>
		/// <param name="excludeModifiedState">Exclude parameters with modified state from merge process</param>
		public bool MergeParameters (InstanceVariableCollection varListSrc, InstanceVariableCollection varListDest, bool overwriteExisting, bool removeDataNotInSrc, bool excludeModifiedState)
		{
			// Same list on both sides: removing entries while enumerating would fail, so nothing
			// is done.
			if (varListSrc == varListDest)
				return true;

			foreach (InstanceVariable srcVar in varListSrc)
			{
				// IDs are matched by exact, case-sensitive string equality. Each lookup is a
				// linear scan, so the merge is quadratic in the number of parameters.
				if (varListDest.GetItemByID (srcVar.ID) != null)
				{
					if (overwriteExisting)
					{
						if (excludeModifiedState)
						{
							// Only validModified entries are protected. An invalidModified
							// destination entry is still overwritten.
							if (varListDest.GetItemByID (srcVar.ID).Status != InstanceDataStatusTypes.validModified)
								varListDest[srcVar.ID] = srcVar;
						}
						else
							varListDest[srcVar.ID] = srcVar;
					}
				}
				else
				{
					// not in Device List
					varListDest.Add (new InstanceVariable (srcVar.ID, srcVar.DataType));
					// The placeholder added above is replaced at once by the source object through
					// the string indexer. The net effect is that the source reference is added.
					varListDest[srcVar.ID] = srcVar;
				}
			}
			
			if (removeDataNotInSrc)
			{
				// Removal is deferred to a second pass, because removing from varListDest during
				// the foreach would invalidate the enumerator.
				System.Collections.ArrayList tmpList = new ArrayList();

				//remove Vars in Device List that not in Device
				foreach (InstanceVariable devVar in varListDest)
				{
					// This removes destination entries whose IDs are absent in the source,
					// including ones just protected by excludeModifiedState if the source lacks
					// them.
					if (varListSrc.GetItemByID (devVar.ID) == null)
						tmpList.Add (devVar);
				}
				
				//Dataset Vars to delete are in tmpList
				//Remove these in order not to be mixed up
				for (int i = 0; i < tmpList.Count; i++)
				{
					InstanceVariable devVar = tmpList[i] as InstanceVariable;
					varListDest.Remove (devVar);
				}
			}

			return true;
		}
		//**********************************************************************************
		/// <summary>
		/// Reset the Modified flag in all Blocks and all Parameters
		/// </summary>
		public void ResetModified ()
		{
			foreach (InstanceVariable v in this.Variables)
			{
				// InstanceVariableArray overrides ResetModified, so its element variables are
				// cleared too.
				v.ResetModified ();
			}

			for (int i = 0; i < Groups.Count ; i++)
			{
				foreach (Block b  in Groups[i].Blocks)
				{
					foreach (InstanceVariable var in b.Variables)
						var.ResetModified ();
				}
			}
		
		}
		//**********************************************************************************
		/// <summary>
		/// BlockNames
		/// </summary>
		public string[] BlockNames
		{
			get 
			{
				ArrayList bn = new ArrayList();
				for (int i = 0; i < Groups.Count; i ++)
				{
					bn.Add (Groups[i].BlockType);
				}
				string [] names = new string [bn.Count];
				bn.CopyTo (names);
				return names;
			}
		}
		//**********************************************************************************
		// Build the state of the entire dataset, depending on the 
		// states of the single parameters and blocks
		//**********************************************************************************
		/// <summary>
		/// Build the state of the entire dataset, depending on the singleparameters and blocks
		/// </summary>
		public InstanceDataStatusTypes BuildDatasetStatus ()
		{
			//find "lowest" state in IVC
			int minState = (int) InstanceDataStatusTypes.defaultData;
			foreach (InstanceVariable var in this.Variables)
			{
				int currVarStatus = (int) var.Status;
				// This is not a numeric minimum. status2GtStatus1 applies a rank table where
				// invalidModified always wins, then validModified, then allDataLoaded. Example:
				// allDataLoaded and validModified give validModified. defaultData and
				// allDataLoaded give allDataLoaded.
				if(status2GtStatus1 (minState, currVarStatus))
					minState = currVarStatus;
			}
						
			//find "lowest" state in BlockGroups
			for (int i = 0; i < Groups.Count; i ++)
			{
				// Element variables inside an InstanceVariableArray are not visited. Only the
				// array entry's own Status counts.
				foreach (Block b in Groups[i].Blocks)
				{
					foreach (InstanceVariable var in b.Variables)
					{
						int currVarStatus = (int) var.Status;
						if(status2GtStatus1 (minState, currVarStatus))
							minState = currVarStatus;
					}
				}
			}

			// The loop keeps whatever status it last took over. A status the switch has no case
			// for, such as 0, stays in the result once taken.
			return (InstanceDataStatusTypes) minState;
		}
		//**********************************************************************************
		private bool status2GtStatus1 (int stat1, int stat2)
		{
			//the return bool specifies if stat2 is "lower" in priority than stat1 (if true -> update!)
				
			//these are the ranks which can be updated
			//		3	--	allDataLoaded 
			//		2	--	validModified 
			//		1	--	DefaultData   

			switch (stat1)
			{
				// A stored status of 0 is treated like defaultData, so any later different status
				// replaces it.
				case 0:			
				// From defaultData any other value moves, including 0. A later value then only
				// moves according to its own rank.
				case (int) InstanceDataStatusTypes.defaultData: 		//1 ranks change only if stat2 is different
				{
					if (stat2 != stat1)
						return true;
					break;
				}

				case (int) InstanceDataStatusTypes.validModified:	    // 2 ranks change only on invalidModified
				{
					if (stat2 == (int) InstanceDataStatusTypes.invalidModified)
						return true;
					break;
				}
				
				case (int) InstanceDataStatusTypes.allDataLoaded:		// 3 ranks change on validModified or invalidModified
				{
					if (stat2 == (int) InstanceDataStatusTypes.validModified || stat2 == (int) InstanceDataStatusTypes.invalidModified)
						return true;
					break;
				}

			} //switch
			
			// 4 rank CANNOT change on stat2 value
			return false;
		}

		//**********************************************************************************
		public static BlockTypes StringToBlockTypes (string strType)
		{
			// The table is built lazily without locking. Two threads calling at once could both
			// build and add, so this relies on single-threaded use.
			if (BlockTypeCache.BlockTypeTable == null)
			{
				// Capacity 20 with load factor 0.5 gives room for the nine keys without growth.
				BlockTypeCache.BlockTypeTable = new Hashtable (20, (float) .5);
				// These numbers are only internal keys of the switch below, not BlockTypes values.
				// SB has no entry, so it and unknown or null strings map to none.
				BlockTypeCache.BlockTypeTable.Add ("EB", 0);
				BlockTypeCache.BlockTypeTable.Add ("FB", 1);
				BlockTypeCache.BlockTypeTable.Add ("AB", 2);
				BlockTypeCache.BlockTypeTable.Add ("PB", 3);
				BlockTypeCache.BlockTypeTable.Add ("LT", 4);
				BlockTypeCache.BlockTypeTable.Add ("MB", 5);
				BlockTypeCache.BlockTypeTable.Add ("TB", 6);
				BlockTypeCache.BlockTypeTable.Add ("CB", 7);
				BlockTypeCache.BlockTypeTable.Add ("FFB", 8);
			}
			object objValue;
			string s = strType;
			if ( (s != null) && ( (objValue = BlockTypeCache.BlockTypeTable[s]) != null ) )
				switch ((int)objValue)
				{
					case 0:
						return BlockTypes.EB;
					case 1:
						return BlockTypes.FB;
					case 2:
						return BlockTypes.AB;
					case 3:
						return BlockTypes.PB;
					case 4:
						return BlockTypes.LT;
					case 5:
						return BlockTypes.MB;
					case 6:
						return BlockTypes.TB;
					case 7:
						return BlockTypes.CB;
					case 8:
						return BlockTypes.FFB;		
				}
			return BlockTypes.none;
		}

		public void UpdateBlockGroups ()
		{
			// Stored sets created before CB existed lack that group. Appending it last keeps it at
			// the CB index only if the earlier groups are all present in order.
			if (Groups.GetItemByType ("CB") == null)
				Groups.Add (new BlockGroup ("CB"));
		}
		//**********************************************************************************
		// XML Serialization
		//**********************************************************************************
		public string Serialize ()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(InstanceVariables));
			StringWriter stringWriter = new StringWriter ();
			serializer.Serialize (stringWriter, this);
			string strResult = stringWriter.ToString ();
			// Tabs are written as a character reference, so they survive loading. XmlReader would
			// otherwise normalise tabs in attribute values to spaces.
			if (strResult.IndexOf("\t") >=0)
				strResult = strResult.Replace ("\t", "&#x9;");

			return strResult;
		}

		public static InstanceVariables DeSerialize (string content)
		{
			StringReader stringReader = new StringReader(content);
			XmlReaderSettings readerSettings = new XmlReaderSettings ();
			// DTDs are refused and no external resolver is used, so a document type declaration in
			// the content makes the load fail and return null.
			readerSettings.DtdProcessing = DtdProcessing.Prohibit;
			readerSettings.XmlResolver = null;

			XmlSerializer deSerializer = new XmlSerializer(typeof(InstanceVariables));
			try
			{
				InstanceVariables instanceVariables = 
					(InstanceVariables) deSerializer.Deserialize (XmlReader.Create (stringReader, readerSettings));
				// CB is added before the set is returned, so every loaded set has a CB group.
				instanceVariables.UpdateBlockGroups ();
				return instanceVariables;

			}
			catch(System.Exception ex)
			{
				// Any failure, including malformed XML or wrong types, is only traced in debug
				// output. Callers must handle the null result.
				System.Diagnostics.Debug.Write ("unknown instance data: " + ex.Message);
				if (ex.InnerException != null)
					System.Diagnostics.Debug.Write ("unknown instance data: " + ex.InnerException.Message);
			}
			
			return null;
		}
	}



	//**********************************************************************************
	/// <summary>
	/// Class BlockGroup.
	/// </summary>
	[System.Serializable]
	public class BlockGroup
	{
		[XmlArrayItemAttribute(typeof(Block))]
		public BlockList Blocks;
		string blockType;
		//**********************************************************************************
		// Constructors
		//**********************************************************************************
		public BlockGroup()
		{
			Blocks = new BlockList();
			blockType = "";
		}
			
		public BlockGroup (string blockType)
		{
			Blocks = new BlockList();
			this.blockType = blockType;
		}

		[XmlAttributeAttribute]
		public string BlockType
		{
			get { return blockType; }
			set { blockType = value; }
		}
	}


	//**********************************************************************************
	//**********************************************************************************
	/// <summary>
	/// Description of "Block".
	/// </summary>
	[System.Serializable ()]
	public class Block
	{
		string blockNo;
		string blockType;
		[XmlArrayItemAttribute(typeof(InstanceVariable))]
		[XmlArrayItemAttribute(typeof(InstanceVariableArray))]
		public InstanceVariableCollection Variables;

		//**********************************************************************************
		// Constructors
		//**********************************************************************************
		public Block()
		{
			Variables = new InstanceVariableCollection ();
		}

		public Block (int no)
		{
			blockNo = no.ToString();
			Variables = new InstanceVariableCollection ();
		}
			
		#region Properties
		[XmlAttributeAttribute]
		public string BlockNo
		{
			get { return blockNo; }
			set { blockNo = value; }
		}

		[XmlIgnoreAttribute ()]
		public int BlockNoInt
		{
			// This throws if blockNo is null, which happens with the parameterless constructor, or
			// if it is not an integer.
			get { return int.Parse (blockNo); }
		}
		[XmlAttributeAttribute]
		public string BlockType
		{
			get { return blockType; }
			set { blockType = value; }
		}
		#endregion
		//**********************************************************************************
		/// <summary>
		/// Set the Modifed flag of all Instance Variables in this block to False
		/// </summary>
		public void ResetModified ()
		{
			foreach (InstanceVariable var in this.Variables)
				var.ResetModified ();
		}
		//**********************************************************************************
		/// <summary>
		/// is Any In stance Variable Modified
		/// </summary>
		public bool Modified
		{
			get
			{
				bool bResult = false;
				foreach (InstanceVariable var in this.Variables)
					bResult |= (var.Modified != 0);
				return bResult;
			}
		}
		//**********************************************************************************
		/// <summary>
		/// Set status and modified flag of all Instance Variables in this block
		/// </summary>
		public void SetStatus (InstanceVariables.InstanceDataStatusTypes stat, bool modified)
		{
			foreach (InstanceVariable var in this.Variables)
			{
				var.Status = stat;
				var.Modified = (modified) ? 1 : 0;
			}
			
		}

	}


	//******************************************************************************************
	//******************************************************************************************
	#region Class InstanceVariable
	/// <summary>
	/// Description of InstanceVaribale.
	/// </summary>
	[System.Serializable]
	public class InstanceVariable
	{
		/// Name of Variable
		string id;

		/// Values for this variable as a string
		string valueStr;

		InstanceVariables.InstanceDataTypes dataType;
		InstanceVariables.InstanceDataStatusTypes status;
		int modified;
		int blockNo;
		string blockType;
		
		int parameterStatus;
		//**********************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		public InstanceVariable ()
		{
			id = "";
			valueStr = "";
			status = InstanceVariables.InstanceDataStatusTypes.defaultData;
			dataType = InstanceVariables.InstanceDataTypes.Ascii;

			modified = 0;
			blockNo = 0;
			blockType = "";
			parameterStatus = 0;
		}
		//**********************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		public InstanceVariable (string Id, InstanceVariables.InstanceDataTypes dataType)
		{
			id = Id;
			valueStr = "";
			this.dataType = dataType;
			status = InstanceVariables.InstanceDataStatusTypes.defaultData;
			blockNo = 0;
			blockType = "";
		}
		//**********************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		public InstanceVariable(string Id, InstanceVariables.InstanceDataTypes dataType, int blockNo, string blockType)
		{
			id = Id;
			valueStr = "";
			this.dataType = dataType;
			status = InstanceVariables.InstanceDataStatusTypes.defaultData;
			this.blockNo = blockNo;
			this.blockType = blockType;
		}
		//********************************************************************************
		/// <summary>
		/// Make a copy of the variable
		/// </summary>
		/// <returns>The copy</returns>
		public InstanceVariable Clone ()
		{
			InstanceVariable cloneInstance = new InstanceVariable();

			cloneInstance.BlockNo = BlockNo;
			cloneInstance.BlockType = BlockType;
			cloneInstance.DataType = DataType;
			cloneInstance.ID = ID;
			// The copy is shallow and field by field. For an array, use the hiding Clone of
			// InstanceVariableArray. Calling through an InstanceVariable reference gets this one
			// and loses the elements.
			cloneInstance.Modified = Modified;
			cloneInstance.ParameterStatus = ParameterStatus;
			cloneInstance.Status = Status;
			cloneInstance.ValueStr = ValueStr;
			return cloneInstance;
		}
		#region Pulsar-Compatible Property Names
		//**********************************************************************************
		/// <summary>
		/// Modified flag of variable (Pulsar Name)
		/// </summary>
		[XmlAttributeAttribute ("Mo")]
		public int ModifiedXml
		{
			get { return modified; }
			set { modified = value; }
		}
		#endregion

		#region Properties
		//**********************************************************************************
		/// <summary>
		/// Modified Status Value
		/// </summary>
		[XmlIgnoreAttribute ()]
		public int Modified
		{
			get { return modified; }
			set { modified = value; }
		}
		
		//**********************************************************************************
		/// <summary>
		/// Variable Name.
		/// </summary>
		[XmlAttributeAttribute]
		public string ID
		{
			get { return id; }
			set { id =value; }
		}
		//**********************************************************************************
		/// <summary>
		/// Status of variable (Pulsar Name)
		/// </summary>
		[XmlAttributeAttribute ("St")]
		public InstanceVariables.InstanceDataStatusTypes StatusXml
		{
			get { return status; }
			set { status = value; }
		}
			
			
		//**********************************************************************************
		/// <summary>
		/// Status of variable .
		/// </summary>
		[XmlIgnoreAttribute ()]
		public InstanceVariables.InstanceDataStatusTypes Status
		{
			get { return status; }
			set { status = value; }
		}

		//**********************************************************************************
		/// <summary>
		/// Status of variable  as integer
		/// </summary>
		[XmlIgnoreAttribute ()]
		public int ParameterStatus
		{
			get { return parameterStatus; }
			set { parameterStatus = value; }
		}

		//**********************************************************************************
		/// <summary>
		/// Stored value of variable as a string (Pulsar Name)
		/// </summary>
		[XmlAttributeAttribute ("VS")]
		public string ValueStrXml
		{
			get { return valueStr; }
			set { valueStr = value; }
		}
		//**********************************************************************************
		/// <summary>
		/// Stored value of variable as a string.
		/// </summary>
		[XmlIgnoreAttribute ()]
		public string ValueStr
		{
			get { return valueStr; }
			set { valueStr = value; }
		}
		//**********************************************************************************
		/// <summary>
		/// Integer value of variable
		/// </summary>
		[XmlIgnoreAttribute ()]
		public int ValueInt
		{
			get 
			{
				int result = 0;
				// A null valueStr reaches Parse, which throws, and the catch returns 0. Unparsable
				// text also reads as 0, so 0 is ambiguous.
				if (valueStr == "")
					return 0;
			
				try
				{
					result = Int32.Parse (valueStr);
				}
				catch
				{
					result = 0;
				}
				return result;
			}
			set 
			{
				// This uses the current culture. Integer text normally has no culture separators.
				valueStr = value.ToString();
			}
		}
		//**********************************************************************************
		/// <summary>
		/// Integer value of variable
		/// </summary>
		[XmlIgnoreAttribute ()]
		public long ValueLong
		{
			get 
			{
				long result = 0;
				if (valueStr == "")
					return 0;
			
				try
				{
					result = Int64.Parse (valueStr);
				}
				catch
				{
					result = 0;
				}
				return result;
			}
			set 
			{
				valueStr = value.ToString();
			}
		}
		//**********************************************************************************
		/// <summary>
		/// Double value of variable
		/// </summary>
		[XmlIgnoreAttribute ()]
		public double ValueDbl
		{
			get 
			{
				double dblResult = 0.0;
				if (valueStr == "")
					return 0.0;
			
				try
				{
					dblResult = DoubleParse (valueStr);
				}
				catch
				{
					dblResult = 0.0;
				}
				return dblResult;
			}
			set 
			{
				if (Double.IsNegativeInfinity(value))
					valueStr = NegativeInfinite;
				else if (Double.IsPositiveInfinity(value))
					valueStr = PositiveInfinite;
				else
					valueStr = value.ToString();
			}
		}
		//**********************************************************************************
		/// <summary>
		/// Data Type of variable (Pulsar Name)
		/// </summary>
		[XmlAttributeAttribute ("DT")]
		public InstanceVariables.InstanceDataTypes DataTypeXml
		{
			get { return dataType; }
			set { dataType = value; }
		}

		//**********************************************************************************
		/// <summary>
		/// Data type of variable.
		/// </summary>
		[XmlIgnoreAttribute ()]
		public InstanceVariables.InstanceDataTypes DataType
		{
			get { return dataType; }
			set { dataType = value; }
		}

		//**********************************************************************************
		/// <summary>
		/// Block Number  (Pulsar Name)
		/// </summary>
		[XmlAttributeAttribute ("BN")]
		public int BlockNoXml
		{
			get { return blockNo; }
			set { blockNo = value; }
		}

		//**********************************************************************************
		/// <summary>
		/// Block Number
		/// </summary>
		[XmlIgnoreAttribute ()]
		public int BlockNo
		{
			get { return blockNo; }
			set { blockNo = value; }
		}

		//**********************************************************************************
		/// <summary>
		/// BlockType (PulsarName)
		/// </summary>
		[XmlAttributeAttribute ("BT")]
		public string BlockTypeXml
		{
			get { return blockType; }
			set { blockType = value; }
		}
		//**********************************************************************************
		/// <summary>
		/// Block Type
		/// </summary>
		[XmlIgnoreAttribute ()]
		public string BlockType
		{
			get { return blockType; }
			set { blockType = value; }
		}
		#endregion

		//**********************************************************************************
		/// <summary>
		/// Set the Modifed flag of this Instance Variable to False
		/// </summary>
		public virtual void ResetModified () 
		{
			modified = 0; 
		}

		public void SetOfflineChanged ()
		{
			modified = 1; 
			status = InstanceVariables.InstanceDataStatusTypes.validModified; 
		}
	
		#region Implementation
		//**********************************************************************************
		// parse string containing "Infinite", "-Infinite" or real numbers
		//**********************************************************************************
		public static string PositiveInfinite = "Infinity";
		public static string NegativeInfinite = "-Infinity";

		private static double DoubleParse (string stringNum)
		{
			stringNum = stringNum.Trim();
			if (stringNum == "") return 0.0;
			if (stringNum == PositiveInfinite) return Double.PositiveInfinity;
			if (stringNum == NegativeInfinite) return Double.NegativeInfinity;

			// Thousands separators are not supported. "1,234.5" becomes "1.234.5" in a dot culture
			// and fails to parse, giving 0.
			String sep = Application.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			stringNum = stringNum.Replace (".", sep);
			stringNum = stringNum.Replace (",", sep);

			try
			{
				// NaN is written as the culture's NaN text and reads back only if that text parses
				// in the current culture. Otherwise it reads as 0.
				return Double.Parse (stringNum);
			}
			catch
			{
			}
									
			return 0.0;
		}
		#endregion
	}
	#endregion

	//******************************************************************************************
	//******************************************************************************************

	#region Class InstanceVariableArray
	/// <summary>
	/// Description of ArrayInstanceVariable.
	/// </summary>
	[System.Serializable]
	public class InstanceVariableArray : InstanceVariable
	{
		[XmlArrayItemAttribute(typeof(InstanceVariable))]
		public InstanceVariableCollection Variables;
		
		//**********************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		public InstanceVariableArray () : base ()
		{
			Variables = new InstanceVariableCollection ();
		}
		//**********************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		public InstanceVariableArray (string Id, InstanceVariables.InstanceDataTypes dataType)
			: base (Id, dataType)
		{
			Variables = new InstanceVariableCollection ();
		}
		//**********************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		public InstanceVariableArray (string Id, InstanceVariables.InstanceDataTypes dataType, int itemCount)
			: base (Id, dataType)
		{
			Variables = new InstanceVariableCollection ();
			InitVariableArray (itemCount);
		}
		//**********************************************************************************
		/// <summary>
		/// Init Variable Array
		/// </summary>
		public void InitVariableArray (int itemCount)
		{
			// Elements are rebuilt from the array's own current fields. Existing element values
			// are discarded.
			Variables.Clear ();
			for (int i = 0; i < itemCount; i ++)
			{
				InstanceVariable varItem = new InstanceVariable();
				varItem.BlockNo = BlockNo;
				varItem.BlockType = BlockType;
				varItem.DataType = DataType;
				varItem.ID = ID + i.ToString();
				varItem.Modified = Modified;
				varItem.Status = Status;
				varItem.ValueStr = ValueStr;
				Variables.Add (varItem);
			}

		}

		//**********************************************************************************
		/// <summary>
		/// ResetModified
		/// </summary>
		public override void ResetModified () 
		{
			Modified = 0; 
			foreach (InstanceVariable var in Variables)
				var.Modified = 0;
		}

		//*********************************************************************
		public void ImportFrom (InstanceVariableArray newData, bool setModified)
		{
			// The element count is kept from this array, not taken from newData. Missing source
			// values leave "" and extra ones are dropped. Example: count 3 and newData with 5
			// elements copies elements 0 to 2.
			int count = Variables.Count;
			Variables.Clear();

			for (int i = 0; i < count; i ++)
			{
				InstanceVariable varItem = new InstanceVariable();
				varItem.BlockNo = newData.BlockNo;
				varItem.BlockType = newData.BlockType;
				varItem.DataType = newData.DataType;
				varItem.ID = newData.ID + i.ToString();
				if (setModified)
				{
					varItem.Modified = 1;
					// Importing as modified marks each element validModified, which protects it
					// when a later merge uses excludeModifiedState. The array's own Status is not
					// changed.
					varItem.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
				}
				else
				{
					varItem.Modified = newData.Modified;
					varItem.Status = newData.Status; ;
				}
				if (i < newData.Variables.Count)
					varItem.ValueStr = newData.Variables[i].ValueStr;
				Variables.Add (varItem);
			}
		}
		//**********************************************************************************
		/// <summary>
		/// Make a copy of the variable
		/// </summary>
		/// <returns>The copy</returns>
		new public InstanceVariableArray Clone ()
		{
			InstanceVariableArray cloneInstance = new InstanceVariableArray();

			cloneInstance.BlockNo = BlockNo;
			cloneInstance.BlockType = BlockType;
			cloneInstance.DataType = DataType;
			cloneInstance.ID = ID;
			cloneInstance.Modified = Modified;
			cloneInstance.ParameterStatus = ParameterStatus;
			cloneInstance.Status = Status;
			cloneInstance.ValueStr = ValueStr;
			// Elements are cloned, so the copy does not share element objects with the original.
			cloneInstance.Variables = new InstanceVariableCollection ();
			for (int i = 0; i < Variables.Count ; i ++)
				cloneInstance.Variables.Add ( Variables[i].Clone ());
			return cloneInstance;
		}
	}
	#endregion

	/// <summary>
	/// Type unsafe collection class for building a list of blocks.
	/// </summary>
	[System.Serializable]
	public class BlockList : CollectionBase
	{
		/// <summary>
		/// Gets or sets an item of this collection using an index.
		/// </summary>
		public Block this[int index]
		{
			get
			{
				return (Block)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Gets or sets an item of this collection using the block name.
		/// </summary>
		public Block this[string blockNo]
		{
			get
			{
				return GetItemByName (blockNo);
			}
			set
			{
				// The setter replaces the first block with that number or appends one. Add itself
				// does not check for duplicates.
				for (int i = 0; i < List.Count ; i ++)
				{
					if (((Block) List[i]).BlockNo == blockNo)
					{
						List[i] = value;
						return;
					}
				}
				List.Add (value);
			}
		}

		/// <summary>
		/// Adds a block to the collection.
		/// </summary>
		/// <param name="value">The block to be added.</param>
		public int Add(Block value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Returns the index of a block in the collection.
		/// If the block is not found, -1 is returned.
		/// </summary>
		/// <param name="value">The block to be located.</param>
		public int IndexOf(Block value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a block into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where the block is to be inserted.</param>
		/// <param name="value">The block to be inserted.</param>
		public void Insert(int index, Block value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a block from the collection.
		/// </summary>
		/// <param name="value">The block to be removed.</param>
		public void Remove (Block value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Removes a block from the collection.
		/// The block is identified by its block number.
		/// </summary>
		/// <param name="name">The block number.</param>
		public void Remove (string name)
		{
			Block toRemove = GetItemByName (name);
			if (toRemove != null)
				List.Remove (toRemove);
		}

		/// <summary>
		/// Returns true if the collection contains the specified block.
		/// </summary>
		/// <param name="value">The block to be checked for.</param>
		public bool Contains(Block value)
		{
			return List.Contains(value);
		}

		public Block GetItemByName (string blockNo)
		{
			for (int i = 0; i < List.Count ; i ++)
			{
				if (((Block) List[i]).BlockNo == blockNo)
					return (Block) List[i];
			}
			
			return null;
		}
	}

	/// <summary>
	/// Type unsafe collection class for building a list of groups.
	/// </summary>
	[System.Serializable]
	public class BlockGroups : CollectionBase
	{
		/// <summary>
		/// Gets or sets an item of this collection using an index.
		/// </summary>
		public BlockGroup this[int index]
		{
			get
			{
				return (BlockGroup)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Gets or sets an item of this collection using a block type.
		/// </summary>
		public BlockGroup this[string blockType]
		{
			get
			{
				return GetItemByType (blockType);
			}
			set
			{
				for (int i = 0; i < List.Count ; i ++)
				{
					if (((BlockGroup) List[i]).BlockType == blockType)
					{
						List[i] = value;
						return;
					}
				}
				List.Add (value);
			}
		}

		/// <summary>
		/// Adds a block group to the collection.
		/// </summary>
		/// <param name="value">The block group to be added.</param>
		public int Add(BlockGroup value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Returns the index of a block group in the collection.
		/// If the block group is not found, -1 is returned.
		/// </summary>
		/// <param name="value">The group to be located.</param>
		public int IndexOf(BlockGroup value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a block group into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where the block group is to be inserted.</param>
		/// <param name="value">The block group to be inserted.</param>
		public void Insert(int index, BlockGroup value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a block group from the collection.
		/// </summary>
		/// <param name="value">The block group to be removed.</param>
		public void Remove (BlockGroup value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Returns true if the collection contains the specified block group.
		/// </summary>
		/// <param name="value">The block group to be checked for.</param>
		public bool Contains(BlockGroup value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Comparison is exact and case-sensitive. A null blockType matches only groups whose type
		/// is null.
		/// </summary>
		public BlockGroup GetItemByType (string blockType)
		{
			for (int i = 0; i < List.Count ; i ++)
			{
				if (((BlockGroup) List[i]).BlockType == blockType)
					return (BlockGroup) List[i];
			}
			
			return null;
		}
	}
	/// <summary>
	/// Type unsafe collection class the list of variables.
	/// </summary>
	[System.Serializable]
	public class InstanceVariableCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets an item of this collection using an index.
		/// </summary>
		public InstanceVariable this[int index]
		{
			get
			{
				return (InstanceVariable)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Gets or sets an item of this collection using a variable id.
		/// If the item is not found in the collection using the specified id, 
		/// the item specified is added to the collection.
		/// </summary>
		public InstanceVariable this[string id]
		{
			get
			{
				return GetItemByID (id);
			}
			set
			{
				// Assigning by ID replaces the first match in place or appends. The ID of the
				// value is not checked against id.
				for (int i = 0; i < List.Count ; i ++)
				{
					if (((InstanceVariable) List[i]).ID == id)
					{
						List[i] = value;
						return;
					}
				}
				List.Add (value);
			}
		}

		/// <summary>
		/// Adds a variable to the collection.
		/// </summary>
		/// <param name="value">The variable to be added.</param>
		public int Add(InstanceVariable value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Returns the index of a variable in the collection.
		/// If the variable is not found, -1 is returned.
		/// </summary>
		/// <param name="value">The variable to be located.</param>
		public int IndexOf(InstanceVariable value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a variable into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where the variable is to be inserted.</param>
		/// <param name="value">The variable to be inserted.</param>
		public void Insert(int index, InstanceVariable value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a variable from the collection
		/// </summary>
		/// <param name="value">The variable to be removed.</param>
		public void Remove (InstanceVariable value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Returns true if the collection contains the specified variable.
		/// </summary>
		/// <param name="value">The variable to be checked for.</param>
		public bool Contains(InstanceVariable value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// The first match wins. Duplicate IDs are allowed by Add, and later ones are shadowed for
		/// every lookup and merge.
		/// </summary>
		public InstanceVariable GetItemByID (string id)
		{
			for (int i = 0; i < List.Count ; i ++)
			{
				if (((InstanceVariable) List[i]).ID == id)
					return (InstanceVariable) List[i];
			}
			
			return null;
		}
	}
}

/// <summary>
/// This holds the shared lookup table for StringToBlockTypes. It is null until the first call.
/// </summary>
internal class BlockTypeCache
{
	internal static System.Collections.Hashtable BlockTypeTable;
}
