/*
 * Describes one parameter of the verify input: its EDD id, freeze flag, alias, access level, group
 * and enum references, sort position in the group, and two per-language text lists for name and
 * help text. The scalar values are XML attributes. The constructor sets every string to empty and
 * both lists to new empty collections. CompareTo checks field by field and stops at the first
 * difference.
 */
using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Verify Parameter Element des VerifyTexte-Objekts (entspricht VAR- und VALUE- Elementen der EDD)
	/// </summary>
	/// 
	public class VerifyParameter
	{
		/// <summary>
		/// Access level used on the verify; the constructor starts every parameter at None.
		/// </summary>
		public enum enVerifyLevel
		{
			None,
			NoneSIL,
			SIL,
		
		}
		private string id;
		private bool freeze;
		private string aliasName;
		private enVerifyLevel verifyLevel;
		private int orderNoInGroup;
		/// <summary>
		/// The group and enum references are held as id strings; nothing in this class checks that
		/// a matching VerifyGroup or VerifyEnum exists.
		/// </summary>
		private string groupId;
		private string enumId;
		private string suiteParametername;
		private VerifyParameterName verifyParameterName;
		private VerifyLongText verifyLongText;
	
		public VerifyParameter()
		{
			id = string.Empty;
			freeze = false;
			aliasName = string.Empty;
			verifyLevel = enVerifyLevel.None;
			orderNoInGroup = 0;
			groupId = string.Empty;
			enumId = string.Empty;
			suiteParametername = String.Empty;
			verifyParameterName = new VerifyParameterName();
			verifyLongText = new VerifyLongText();
		}
		/// <summary>
		/// ID (Enum-Name) zur Zuordnung in der EDD
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
		/// <summary>
		/// Freeze-Eigenschaft der Variablen
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool Freeze
		{
			get
			{
				return freeze;
			}
			set
			{
				freeze = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string SuiteParameterName
		{
			get
			{
				return suiteParametername;
			}
			set
			{
				suiteParametername = value;
			}
		}
		/// <summary>
		/// VariablenName in der EDD wenn von dem ursprünglichen Namen abgewichen wird
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string AliasName
		{
			get
			{
				return aliasName;
			}
			set
			{
				aliasName = value;
			}
		}
		/// <summary>
		/// Auf dem Verify verwendete Zugriffsstufe
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public enVerifyLevel VerifyLevel
		{
			get
			{
				return verifyLevel;
			}
			set
			{
				verifyLevel = value;
			}
		}
		/// <summary>
		/// Verify-Group-Id zur Zuordnung
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string GroupId
		{
			get
			{
				return groupId;
			}
			set
			{
				groupId = value;
			}
		}
		/// <summary>
		/// Sortierfolge in der Gruppe
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int OrderNoInGroup
		{
			get
			{
				return orderNoInGroup;
			}
			set
			{
				orderNoInGroup = value;
			}
		}
		/// <summary>
		/// Verify-Enum Id
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string EnumId
		{
			get
			{
				return enumId;
			}
			set
			{
				enumId = value;
			}
		}
		/// <summary>
		/// Name des Parameters
		/// </summary>
		/// 
		public VerifyParameterName VerifyParameterName
		{
			get
			{
				return verifyParameterName;
			}
			set
			{
				verifyParameterName = value;
			}
		}
		/// <summary>
		/// Hilfetext des Parameters
		/// </summary>
		/// 
		public VerifyLongText VerifyLongText
		{
			get
			{
				return verifyLongText;
			}
			set
			{
				verifyLongText = value;
			}
		}

		/// <summary>
		/// Despite its name, this is an equality check and does not order parameters. It returns
		/// true only when all scalar fields and both text lists match, and false at the first
		/// mismatch. A null argument throws NullReferenceException on the first line.
		/// </summary>
		public bool CompareTo(VerifyParameter obj)
		{
			if (this.id != obj.Id) return false;
			if (this.freeze != obj.Freeze) return false;
			// Reads the other instance's private field directly, which C# allows within the same
			// class.
			if (this.aliasName != obj.aliasName) return false;
			// Comparing string forms gives the same result as comparing the values, since each
			// enum value and each int has exactly one string form.
			if (this.VerifyLevel.ToString() != obj.VerifyLevel.ToString())return false;
			if (this.orderNoInGroup.ToString() != obj.OrderNoInGroup.ToString()) return false;
			if (this.enumId != obj.EnumId) return false;
			if (this.groupId != obj.GroupId) return false;
			if (this.suiteParametername != obj.SuiteParameterName) return false;
			// Text lists are compared by position, so the same DE and EN entries stored in a
			// different order count as different; for example, [DE,EN] against [EN,DE] fails at i
			// = 0 on Language.
			if (this.verifyParameterName.Count != obj.VerifyParameterName.Count) return false;
			for (int i = 0;i < this.verifyParameterName.Count;i++)
			{
				if (this.verifyParameterName[i].Language.ToString() != obj.VerifyParameterName[i].Language.ToString()) return false;
				if (this.verifyParameterName[i].Textvalue != obj.VerifyParameterName[i].Textvalue) return false;
				if (this.verifyParameterName[i].MaxCharacterLen.ToString() != obj.VerifyParameterName[i].MaxCharacterLen.ToString()) return false;			
				
			}

			if (this.verifyLongText.Count != obj.VerifyLongText.Count) return false;
			for (int i = 0;i < this.verifyLongText.Count;i++)
			{
				if (this.verifyLongText[i].Language.ToString() != obj.VerifyLongText[i].Language.ToString()) return false;
				if (this.verifyLongText[i].Textvalue != obj.VerifyLongText[i].Textvalue) return false;
				// Uses obj's private field here and the public property in the other lines; both
				// return the same list.
				if (this.verifyLongText[i].MaxCharacterLen.ToString() != obj.verifyLongText[i].MaxCharacterLen.ToString()) return false;			
				
			}
			return true;
		}

	}
}
