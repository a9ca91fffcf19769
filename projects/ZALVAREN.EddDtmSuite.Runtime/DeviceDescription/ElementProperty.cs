/*
 * Defines how a named element property produces its value at runtime: each subclass returns an
 * object from a device variable, from a constant string that a firmware patch may replace, or from
 * a function call through the DTM context. Callers pass the same context, device data, text
 * dictionary, block and parameter arguments to GetValue, and each subclass uses only the ones it
 * needs. ReturnType decides whether the raw text is converted to a bool, double or int before it
 * is returned.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using AttributeReturnTypes = ZALVAREN.EddDtmSuite.Editor.KnownProperty.AttributeReturnTypes;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// base class for element properties
	/// </summary>
	public abstract class ElementProperty
	{
		#region private
		private string name;
		private AttributeReturnTypes returnType;
		#endregion

		#region public
		/// <summary>
		/// Version-dependent replacement values, stored by XmlSerializer as PatchValue entries; of
		/// the shown subclasses only the constant kind consults this list.
		/// </summary>
		[XmlArrayItem( typeof(PatchValue))] public PatchValues patches;

		[XmlAttribute] public string Name { get { return name; } set { name = value; } }
		[XmlAttribute] public AttributeReturnTypes ReturnType { get { return returnType; } set { returnType = value; } }
		#endregion

		#region ctor/dtor
		public ElementProperty()
		{
			name = "";
			// Defaults to tString, so an unconfigured property hands back its text unchanged.
			returnType = AttributeReturnTypes.tString;
			patches = new PatchValues();
		}
		#endregion

		#region methods
		public abstract object GetValue(DtmContext context, InstanceVariables deviceData, TextProvider dictionary, string blockType, int blockNo, Parameters parameterList);
		#endregion
	}

	/// <summary>
	/// element property that reads the value of a variable
	/// </summary>
	public class ElementPropertyReference : ElementProperty
	{
		#region private
		private string variableReference;
		#endregion

		#region public
		[XmlAttribute] public string VariableReference { get { return variableReference; } set { variableReference = value; } }
		#endregion

		#region ctor/dtor
		public ElementPropertyReference()
		{
			variableReference = "";
		}
		#endregion

		#region methods
		public override object GetValue(DtmContext context, InstanceVariables deviceData, TextProvider dictionary, string blockType, int blockNo, Parameters parameterList)
		{
			InstanceVariable variable;
			// A positive block number selects the block-scoped lookup by block type and number;
			// zero or negative looks the name up globally.
			if (blockNo > 0)
				variable = deviceData.GetVariable(variableReference, blockType, blockNo);
			else
				variable = deviceData.GetVariable(variableReference);

			if (variable != null)
			{
				// Converts the variable text with DtmUtil for bool, double and int; tString and
				// any other type return the text as is, and a missing variable yields null
				// instead.
				switch (ReturnType)
				{
					case AttributeReturnTypes.tBool:
						return DtmUtil.ToBool(variable.ValueStr);
					case AttributeReturnTypes.tDouble:
						return DtmUtil.ToDouble(variable.ValueStr);
					case AttributeReturnTypes.tInt:
						return DtmUtil.ToInt(variable.ValueStr);
					case AttributeReturnTypes.tString:
						return variable.ValueStr;
					default:
						return variable.ValueStr;
				}
			}
			return null;
		}
		#endregion
	}

	/// <summary>
	/// element property with a constant value, optionally patched by firmware version
	/// </summary>
	public class ElementPropertyConst : ElementProperty
	{
		#region private
		private string constValue;
		#endregion

		#region public
		[XmlAttribute] public string ConstValue { get { return constValue; } set { constValue = value; } }
		#endregion

		#region ctor/dtor
		public ElementPropertyConst()
		{
			constValue = "";
		}
		#endregion

		#region methods
		public override object GetValue(DtmContext context, InstanceVariables deviceData, TextProvider dictionary, string blockType, int blockNo, Parameters parameterList)
		{
			string value = constValue;
			// Without device data, or without a FirmwareVersion variable, the configured constant
			// is returned unpatched.
			if (deviceData != null)
			{
				InstanceVariable firmware = deviceData.GetVariable("FirmwareVersion");
				if (firmware != null)
				{
					// Patches are tried in list order and the first one whose CheckVersion accepts
					// the firmware number wins; later patches are ignored.
					foreach (PatchValue patch in patches)
					{
						// Patches are skipped when the firmware text is not a plain integer.
						int version;
						if (int.TryParse(firmware.ValueStr, out version) && patch.CheckVersion(version))
						{
							value = patch.ConstValue;
							break;
						}
					}
				}
			}

			switch (ReturnType)
			{
				case AttributeReturnTypes.tBool:
					return DtmUtil.ToBool(value);
				case AttributeReturnTypes.tDouble:
					return DtmUtil.ToDouble(value);
				case AttributeReturnTypes.tInt:
					return DtmUtil.ToInt(value);
				case AttributeReturnTypes.tString:
					return value;
				default:
					return value;
			}
		}
		#endregion
	}

	/// <summary>
	/// element property whose value is returned by a function
	/// </summary>
	public class ElementPropertyMethod : ElementProperty
	{
		#region private
		private string function;
		#endregion

		#region public
		[XmlAttribute] public string Function { get { return function; } set { function = value; } }
		#endregion

		#region ctor/dtor
		public ElementPropertyMethod()
		{
			function = "";
		}
		#endregion

		#region methods
		public override object GetValue(DtmContext context, InstanceVariables deviceData, TextProvider dictionary, string blockType, int blockNo, Parameters parameterList)
		{
			// With no context there is no function agent to call, so the method asserts in debug
			// builds and returns null.
			if (context == null)
			{
				Debug.Assert(false, "ZALVAREN-DTM:ElementPropertyMethod Error: context==null Function=" + function);
				return null;
			}
			IFunctionCall functionCall = context.FunctionCall;
			Debug.Assert(functionCall != null, "FunctionAgent not initalized DTM ParameterAttribute");
			// Packs the call arguments into a DtmMethodArgument; blockType is not part of it, so
			// the function sees only the block number.
			return functionCall.InvokeFunction(function, new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(deviceData, context, dictionary, blockNo, parameterList), null);
		}

		/// <summary>
		/// Overload for callers that already hold a prepared argument; it follows the same
		/// null-context rule and passes the argument through unchanged.
		/// </summary>
		public object GetValue(ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg)
		{
			if (arg.Context == null)
			{
				Debug.Assert(false, "ZALVAREN-DTM:ElementPropertyMethod Error: context==null Function=" + function);
				return null;
			}
			IFunctionCall functionCall = arg.Context.FunctionCall;
			Debug.Assert(functionCall != null, "FunctionAgent not initalized DTM ParameterAttribute");
			return functionCall.InvokeFunction(function, arg, null);
		}
		#endregion
	}
}
