/*
 * Resolves an index from another variable at run time. GetData looks up the variable named by
 * VariableReference in instData and parses its string value as an Int32, so "12" gives 12. A
 * missing variable, an empty value or text Int32.Parse rejects, such as "0x0C", all give 0.
 */
using System;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Zusammenfassung für VvoIndexRef.
	/// </summary>
	public class VvoIndexRef : VvoIndex
	{
		private string variableReference;

		public VvoIndexRef() : base()
		{
			this.variableReference = "";
		}

        [XmlAttribute]
		public string VariableReference 
		{
			get {return this.variableReference;}
			set {this.variableReference = value;}
		}

		public int GetData(InstanceVariable var, InstanceVariables instData)
		{
			InstanceVariable refVar = null;
			// The lookup is scoped to var's block type and number only when var is non-null with
			// BlockNo above 0; otherwise the name alone is searched.
			if(var!=null)
				if(var.BlockNo>0)
					refVar = instData.GetVariable(variableReference, var.BlockType,var.BlockNo);
				else
					refVar = instData.GetVariable(variableReference);
			else
				refVar = instData.GetVariable(variableReference);

			if(refVar != null)
			{
				string strVal = refVar.ValueStr;
				if(strVal != "")
				{
					try
					{
						return(Int32.Parse(strVal));
					}
					catch
					{
						// refVar is non-null here, so this assertion fails and shows its message
						// in debug builds.
						Debug.Assert(refVar == null, "Invalid reference variable:" + variableReference + " " + strVal);
						return 0;
					}
				}
				else
				{
					Debug.Assert(refVar == null, "Invalid reference variable:" + variableReference);
					return 0;
				}
			}
			else
			{
				Debug.Assert(refVar == null, "Unknown reference variable:" + variableReference);
				return 0;
			}
		}
	}
}
