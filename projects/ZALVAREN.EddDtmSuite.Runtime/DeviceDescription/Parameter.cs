/*
 * Describes one device parameter for XML: name, data type, version range, device types, import
 * option and usage flags, plus version dependencies and a list of element properties. The
 * properties are evaluated on demand through the GetPropertyValue overloads, which differ in how
 * much runtime context they pass. TransactionName, EnumerationName and GetVvoDataType build on
 * those lookups to tie the parameter to a transaction and a VVO data type. CompareTo checks
 * equality field by field, and CheckVersion tests an integer version against the from/to range.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for Parameter.
	/// </summary>
	public class Parameter
	{
		private string name = "";
		private string description = "";
		private bool valid = false;
		private ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataTypes dtmDataType = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataTypes.Ascii;
		/// <summary>
		/// The "*" defaults mean no lower or upper bound in CheckVersion.
		/// </summary>
		private string fromVersion = "*";
		private string toVersion = "*";
		private string deviceTypes = "*";
		private bool usedByEdd = true;
		private bool usedByDtm = true;
		private ImportableStates importOption = ImportableStates.NotImportable;
		private string note = "";

		[XmlArrayItem(typeof(Dependency))]
		public DependencyCollection	versionDependency;

		/// <summary>
		/// These XmlArrayItem types let PropertyList hold and serialize constant, reference and
		/// method properties side by side.
		/// </summary>
		[XmlArrayItem(typeof(ElementPropertyReference))]
		[XmlArrayItem(typeof(ElementPropertyMethod))]
		[XmlArrayItem(typeof(ElementProperty))]
		[XmlArrayItem(typeof(ElementPropertyConst))]
		public ElementProperties  PropertyList;
		
		public Parameter()
		{
			this.PropertyList = new ElementProperties();
			this.versionDependency = new DependencyCollection();
		}

		[XmlAttribute()]
		public string Name 
		{
			get {return name;}
			set {name = value;}
		}
		[XmlAttribute()]
		public string Description 
		{
			get {return description;}
			set {description = value;}
		}
		[XmlAttribute()]
		public bool Valid 
		{
			get {return valid;}
			set {valid = value;}
		}
		[XmlAttribute()]
		public ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataTypes DtmDataType
		{
			get {return dtmDataType;}
			set {dtmDataType = value;}
		}
		[XmlIgnore()]
		public string TransactionName
		{
			// Uses the context-free overload, so a constant gives its value, a method property its
			// function name and a reference property its variable reference; a missing property
			// gives "".
			get { return (string)GetPropertyValue("TransactionName", ""); }
		}
		[XmlAttribute]
		public string FromVersion 
		{
			get {return fromVersion;}
			set {fromVersion = value;}
		}

		[XmlAttribute]
		public string ToVersion 
		{
			get {return toVersion;}
			set {toVersion = value;}
		}

		[XmlAttribute]
		public string DeviceTypes
		{
			get {return (deviceTypes);}
			set {deviceTypes = value;}
		}

		[XmlAttribute]
		public bool UsedByEdd
		{
			get {return (usedByEdd);}
			set {usedByEdd = value;}
		}

		[XmlAttribute]
		public bool UsedByDtm
		{
			get {return (usedByDtm);}
			set {usedByDtm = value;}
		}
		[XmlAttribute]
		public string Note 
		{
			get {return note;}
			set {note = value;}
		}

		[XmlAttribute]
		public ImportableStates ImportOption
		{
			get {return importOption;}
			set {importOption = value;}
		}

		/// <summary>
		/// Evaluates the named property with full device context and no parameter list; both a
		/// missing property and a null result give defaultReturn.
		/// </summary>
		public object GetPropertyValue(string name, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables deviceData, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary, string blockType, int blockNo, object defaultReturn)
		{
			ElementProperty ep = PropertyList.GetItemByName(name);
			if (ep == null)
				return (defaultReturn);

			object  rv = ep.GetValue(context, deviceData, dictionary, blockType, blockNo, null);
			if (rv == null)
				return (defaultReturn);
			else
				return (rv);
		}

		/// <summary>
		/// Unlike the previous overload, this passes parameterList on and returns the evaluated
		/// value even when it is null; only a missing property gives defaultReturn.
		/// </summary>
		public object GetPropertyValue(string name, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables deviceData, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary, string blockType, int blockNo, object defaultReturn, Parameters parameterList)
		{
			ElementProperty ep = PropertyList.GetItemByName(name);
			if (ep == null)
				return (defaultReturn);

			return(ep.GetValue(context, deviceData, dictionary, blockType, blockNo, parameterList));
		}

		/// <summary>
		/// Works without runtime context. Constants are evaluated with null arguments, while method
		/// and reference properties return their function name or variable reference unevaluated.
		/// The type checks run in this order, and any other property type gives defaultReturn.
		/// </summary>
		public object GetPropertyValue(string name, object defaultReturn)
		{
			ElementProperty ep = PropertyList.GetItemByName(name);
			if (ep == null)
				return (defaultReturn);

			if (ep is ElementPropertyConst)
				return (ep.GetValue(null, null, null, "", 0, null));
			if (ep is ElementPropertyMethod)
				return ((ep as ElementPropertyMethod).Function);
			if (ep is ElementPropertyReference)
				return ((ep as ElementPropertyReference).VariableReference);
			return (defaultReturn);
		}

		public object GetPropertyValue(string name, object defaultReturn, string blockType, DtmMethodArgument arg)
		{
			ElementProperty ep = PropertyList.GetItemByName(name);
			if (ep == null)
				return (defaultReturn);

			object rv;
			// Method properties receive the whole argument, and the others take context,
			// variables, dictionary and block number from it, so arg must not be null once the
			// property exists.
			if (ep is ElementPropertyMethod)
				rv = ((ElementPropertyMethod)ep).GetValue(arg);
			else
				rv = ep.GetValue(arg.Context, arg.Variables, arg.Dictionary, blockType, arg.BlockNo, null);

			if (rv == null)
				return (defaultReturn);
			else
				return (rv);
		}

		
		/// <summary>
		/// Without a TransactionName, the type follows DtmDataType: Int maps to LONG, Real to FLOAT
		/// and anything else to ASCII. With one, the data type of the first transaction entry
		/// naming this parameter is used, and a missing transaction or no matching entry leaves
		/// ASCII.
		/// </summary>
		public VvoTransaction.VVODataTypes GetVvoDataType(Transactions transactionList)
		{
			VvoTransaction.VVODataTypes returnVVODataType = VvoTransaction.VVODataTypes.ASCII;
			string transactionName = (string)GetPropertyValue("TransactionName", string.Empty);
		
			if(transactionName == string.Empty)
			{
				switch (dtmDataType)
				{
					case ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataTypes.Int:
						returnVVODataType = VvoTransaction.VVODataTypes.LONG;
						break;
					case ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataTypes.Real:
						returnVVODataType = VvoTransaction.VVODataTypes.FLOAT;
						break;
					default:
						returnVVODataType = VvoTransaction.VVODataTypes.ASCII;
						break;
				}
			}
			else
			{
				Transaction transaction = transactionList.Items.GetItemByName(transactionName);
				if(transaction != null)
				{
					foreach(TransactionContent tacon in transaction.Content)
					{
						// An entry such as "Level[3]" compares as "Level". The test is > 0, so a
						// name that starts with '[' is kept whole.
						int startBracket = tacon.ParameterName.IndexOf('[');
						//strip the index part from the parameter representation
						string parameterName = startBracket > 0 ? tacon.ParameterName.Substring(0, startBracket) : tacon.ParameterName;
						
						if(parameterName == name)
						{
							returnVVODataType = tacon.DataType;
							break;
						}
					}
				}
			}
			
			return (returnVVODataType);
		}

		public string EnumerationName
		{
			get
			{
				// The cast assumes any property named ListFunction is an ElementPropertyMethod; a
				// property of another type makes it throw InvalidCastException, while a missing
				// one returns null.
				ElementPropertyMethod ep = (ElementPropertyMethod)PropertyList.GetItemByName("ListFunction");
				if (ep == null)
					return (null);
				else
					return (ep.Function);
			}
		}

		/// <summary>
		/// Checks name, description, Valid and data type first, then each dependency by position,
		/// then the usage flags, import option and note, and finally the property lists pair by
		/// pair in the same order. A pair is compared only if both are constants, both references
		/// or both methods; any other pairing returns false. The parameter's own FromVersion,
		/// ToVersion and DeviceTypes are not compared.
		/// </summary>
		public bool CompareTo(Parameter obj)
		{
			if (name != obj.Name) return(false);
			if (description != obj.Description) return(false);
			if (valid.ToString() != obj.Valid.ToString()) return(false);
			if (dtmDataType.ToString() != obj.DtmDataType.ToString()) return(false);
			//------
			if (versionDependency.Count != obj.versionDependency.Count) return(false);
			for (int idx = 0; idx < versionDependency.Count; ++idx)
			{
				if (versionDependency[idx].Name != obj.versionDependency[idx].Name) return(false);
				if (versionDependency[idx].FromVersion != obj.versionDependency[idx].FromVersion) return(false);
				if (versionDependency[idx].ToVersion != obj.versionDependency[idx].ToVersion) return(false);
				if (versionDependency[idx].DeviceTypes != obj.versionDependency[idx].DeviceTypes) return(false);
			}
			if (usedByEdd.ToString() != obj.usedByEdd.ToString()) return (false);
			if (usedByDtm.ToString() != obj.usedByDtm.ToString()) return(false);
			if (importOption.ToString() != obj.importOption.ToString()) return(false);
			if (note != obj.note) return(false);
			//------
			if (PropertyList.Count != obj.PropertyList.Count) return(false);
			for (int idx = 0; idx < PropertyList.Count; ++idx)
			{
				ElementPropertyConst epcThis = this.PropertyList[idx] as ElementPropertyConst;
				ElementPropertyConst epcObj  = obj.PropertyList[idx] as ElementPropertyConst;
				if (epcThis != null && epcObj != null)
				{
					if (epcThis.Name != epcObj.Name) return(false);
					if (epcThis.ReturnType.ToString() != epcObj.ReturnType.ToString()) return(false);
					if (epcThis.ConstValue != epcObj.ConstValue) return(false);
					continue;
				}

				ElementPropertyReference eprThis = this.PropertyList[idx] as ElementPropertyReference;
				ElementPropertyReference eprObj  = obj.PropertyList[idx] as ElementPropertyReference;
				if (eprThis != null && eprObj != null)
				{
					if (eprThis.Name != eprObj.Name) return(false);
					if (eprThis.ReturnType.ToString() != eprObj.ReturnType.ToString()) return(false);
					if (eprThis.VariableReference != eprObj.VariableReference) return(false);
					continue;
				}

				ElementPropertyMethod epmThis = this.PropertyList[idx] as ElementPropertyMethod;
				ElementPropertyMethod epmObj  = obj.PropertyList[idx] as ElementPropertyMethod;
				if (epmThis != null && epmObj != null)
				{
					if (epmThis.Name != epmObj.Name) return(false);
					if (epmThis.ReturnType.ToString() != epmObj.ReturnType.ToString()) return(false);
					if (epmThis.Function != epmObj.Function) return(false);
					continue;
				}

				return (false);
			}

			return (true);
		}

		public bool CompareNames(Parameter obj)
		{
			// Compares only Name, exactly and case-sensitively, unlike the lookup in
			// ParameterCollection.
			if (name != obj.Name) return(false);

			return (true);
		}

		//CheckVersion: returns true if the given version is in between the from and to version
		public bool CheckVersion(int version)
		{
			// From is inclusive and To is exclusive: with FromVersion "3" and ToVersion "5",
			// versions 3 and 4 pass and 5 fails. A bound that is neither "*" nor a number makes
			// Int32.Parse throw.
			bool checkVersion = true;
		
			if(fromVersion != "*")
				if(version < Int32.Parse(fromVersion))
					checkVersion = false;

			if(toVersion != "*")
				if(version >= Int32.Parse(toVersion))
					checkVersion = false;

			return(checkVersion);
		}
		
		public enum ImportableStates
		{
			NotImportable, Importable, Conditional
		}

		/// <summary>
		/// Step names of the assistants; each value is its own name, as the pages compare step names.
		/// </summary>
		public static class Steps
		{
			public static class General
			{
				public const string stepPin = "stepPin";
				public const string stepUnlockInfo = "stepUnlockInfo";
			}

			public static class LockUnlock
			{
				public const string stepVerifyString = "stepVerifyString";
				public const string stepVerifyStringError = "stepVerifyStringError";
				public const string stepVerifySnr = "stepVerifySnr";
				public const string stepVerifySnrError = "stepVerifySnrError";
				public const string stepVerifyFunction = "stepVerifyFunction";
				public const string stepVerifyFunctionError = "stepVerifyFunctionError";
				public const string stepVerifyFunctionLater = "stepVerifyFunctionLater";
				public const string stepVerify = "stepVerify";
				public const string stepVerifyError = "stepVerifyError";
				public const string stepVerifyFinal = "stepVerifyFinal";
			}
		}
	}
}
