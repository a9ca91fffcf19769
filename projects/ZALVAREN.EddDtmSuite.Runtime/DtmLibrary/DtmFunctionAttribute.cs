using System;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Attribute for Device Description Functions that should be exported to a device description...
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DtmFunctionAttribute : Attribute
	{
		private string description;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="descr">dtm function explanation - taken e.g. as infotip.</param>
		public DtmFunctionAttribute(string descr)
		{
			description = descr;
		}

		/// <summary>
		/// the purpose of the attr is to indicate, weather this is a Device Description Function or not.
		/// </summary>
		public bool IsDtmFunction{ get { return true; } }
		/// <summary>
		/// dtm function explanation - taken e.g. as infotip.
		/// </summary>
		public string Description { get {return description;} }

	}

	[AttributeUsage(AttributeTargets.Method)]
	public class DtmMethodInfo : Attribute
	{
		private string description;
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="descr">dtm function explanation - taken e.g. as infotip.</param>
		public DtmMethodInfo (string descr)
		{
			description = descr;
		}

		/// <summary>
		/// dtm function explanation - taken eg as infotip
		/// </summary>
		public string Description 
		{
			get {return description;}
		}

	}

	/// <summary>
	/// extension of the DTM/DD Function Attribute for syntax checks
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class UsedVariables : Attribute
	{
		private string list;

		/// <summary>
		/// variablesList is kept as one string, unsplit.
		/// </summary>
		public UsedVariables  (string variablesList)
		{
			list = variablesList;
		}

		public string Variables {get {return list;}}

	}

	/// <summary>
	/// extension of the DTM/DD Function Attribute for syntax checks
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class UsedFunctions : Attribute
	{
		private string list;

		/// <summary>
		/// The list is exposed under the name Variables even though the attribute lists functions.
		/// </summary>
		public UsedFunctions (string variablesList)
		{
			list = variablesList;
		}

		public string Variables {get {return list;}}
	}

	/// <summary>
	/// Attribute for Device Description Functions that should be exported to a device description...
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class EddFunctionAttribute : Attribute
	{
		private string description;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="descr">dtm function explanation - taken e.g. as infotip.</param>
		public EddFunctionAttribute(string descr)
		{
			description = descr;
		}

		/// <summary>
		/// the purpose of the attr is to indicate, weather this is a Device Description Function or not.
		/// </summary>
		public bool IsEddFunction{ get { return true; } }
		/// <summary>
		/// dtm function explanation - taken e.g. as infotip.
		/// </summary>
		public string Description { get {return description;} }
	}

	/// <summary>
	/// this attr defines the selection list as exportable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DDExportableList : Attribute
	{
		public DDExportableList() {}

		public bool IsDDExportableList { get {return true;} }
	}

	/// <summary>
	/// this attr defines the unit list as exportable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DDExportableUnitList : Attribute
	{
		public DDExportableUnitList() {}

		public bool IsDDExportableUnitList { get {return true;} }
	}

	/// <summary>
	/// this attr defines the fieldbus type of this property (Global, Hart, Profibus,FF)
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DDExportableFieldbusType : Attribute
	{
		/// <summary>
		/// The order of these members fixes their numeric values; reordering changes what stored
		/// numbers mean.
		/// </summary>
		public enum Types 
		{
			Global, HART, Profibus,FF, Profibus_FF
		}
		private Types fieldbusType;

		public DDExportableFieldbusType(Types type)
		{
			fieldbusType = type;
		}

		public Types FieldbusType { get {return fieldbusType;} }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class DDExportablePlattformType : Attribute
	{
		public enum Types 
		{
			P2, P3
		}
		private Types plattformType;

		public DDExportablePlattformType(Types type)
		{
			plattformType = type;
		}


		public Types   PlattformType{ get {return plattformType;} }
	}


	/// <summary>
	/// this attr defines the implementation scope of this property (Prototype, Generic, P2Only, P3Only, METOnly, ProtracOnly)
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ImplementationScope : Attribute
	{
		/// <summary>
		/// As with other enums, the order fixes numeric values.
		/// </summary>
		public enum Types 
		{
			Prototype, Generic, P2Only, P3Only, METOnly, ProtracOnly, 
		}
		private Types plattformType;

		public ImplementationScope(Types type)
		{
			plattformType = type;
		}

		public Types  PlattformType{ get {return plattformType;} }

	}
}
