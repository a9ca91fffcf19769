using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Beschreibung der Zusatztexte für die Verify-Eingabe
	/// </summary>
	/// 

	public class VerifyTexte
	{
		/// <summary>
		/// Both fields are initialised to empty strings, so a fresh instance serialises its
		/// attributes as empty strings, never as missing values.
		/// </summary>
		private string deviceType;
		private string firmwareVersion;
		private VerifyParameterCollection verifyParameterList;
		private VerifyEnumCollection verifyEnumsList;
		private VerifyGroupCollection verifyGroupList;

		public VerifyTexte()
		{
			deviceType = string.Empty;
			firmwareVersion = string.Empty;
			// The three lists are created here so callers can add to them at once; a setter can
			// still replace any of them with null.
			verifyParameterList = new VerifyParameterCollection();
			verifyEnumsList = new VerifyEnumCollection();
			verifyGroupList = new VerifyGroupCollection();
		}

		/// <summary>
		/// Gerätetyp (SMARTVIEW, GMT, PMT, SMARTLINE)
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string DeviceType
		{
			get
			{
				return deviceType;
			}
			set
			{
				deviceType = value;
			}
		}
		/// <summary>
		/// Zu verwendende Firmware-Version
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string FirmwareVersion
		{
			get
			{
				return firmwareVersion;
			}
			set
			{
				firmwareVersion = value;
			}
		}

		/// <summary>
		/// Liste der Verify-Elemente (Globale, G-SIL und S-SIL Elemente immer wenn SIL == true in der EDD 
		/// </summary>
		/// 
		public VerifyParameterCollection VerifyParameterList
		{
			get
			{
				return verifyParameterList;
			}
			// The setter takes the given collection as is, so the caller that passes it in shares
			// it with this object.
			set
			{
				verifyParameterList = value;
			}
		}
		/// <summary>
		/// Liste der VerifyEnums
		/// </summary>
		/// 
		public VerifyEnumCollection VerifyEnumsList
		{
			get
			{
				return verifyEnumsList;
			}
			set
			{
				verifyEnumsList = value;
			}
		}
		
		/// <summary>
		/// Liste der VerifyGruppen
		/// </summary>
		/// 
		public VerifyGroupCollection VerifyGroupList
		{
			get
			{
				return verifyGroupList;
			}
			set
			{
				verifyGroupList = value;
			}
		}
	}
}
