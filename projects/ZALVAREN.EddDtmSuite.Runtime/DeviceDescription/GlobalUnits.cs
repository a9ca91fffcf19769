using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for GlobalUnits.
	/// </summary>
	public class GlobalUnits
	{
		#region private
		private GlobalUnitCollection items;
		#endregion
		#region public
		public GlobalUnitCollection Items 
		{
			get {return items;}
			set {items = value;}
		}
		#endregion

		public GlobalUnits ()
		{
			items = new GlobalUnitCollection();
		}
	}

	/// <summary>
	/// Unit codes and CountryLimitation default to 0 since the constructor leaves them unset.
	/// </summary>
	public class GlobalUnit
	{
		#region private
		private string id;
		private string label;
		private int unitCodeHart;
		private int unitCodePaFf;
		private int countryLimitation;
		#endregion
		#region public
		/// <summary>
		/// the id is the XML id. It must be unique and can be the same as the label
		/// </summary>
		public string Id 
		{
			get { return id; } 
			set { id = value; }
		}
		/// <summary>
		/// Label is the the name of the Unit e.g. °C
		/// </summary>
		public string Label 
		{
			get { return label; }
			set { label = value; }
		}
		/// <summary>
		/// see HART Specification 507
		/// </summary>
		public int UnitCodeHart
		{
			get { return unitCodeHart; }
			set { unitCodeHart = value; }
		}
		/// <summary>
		/// see PABC20 82/11/99
		/// </summary>
		public int UnitCodePAFF
		{
			get { return unitCodePaFf; }
			set { unitCodePaFf = value; }
		}

		/// <summary>
		/// see PABC20 82/09/99
		/// </summary>
		public int CountryLimitation
		{
			get { return countryLimitation; }
			set { countryLimitation = value; }
		}
		#endregion

		#region ctor/dtor

		/// <summary>
		/// Id and Label start empty so the case-insensitive lookups in GlobalUnitCollection do not
		/// meet a null here.
		/// </summary>
		public GlobalUnit()
		{
			id = String.Empty;
			label = String.Empty;
		}

		#endregion
	}
}
