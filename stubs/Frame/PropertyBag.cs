// Stand-in for the frame's persistence store: the property bag a frame hands to
// IPersistPropertyBag.Load/Save of a DTM (one bag per DTM instance in the frame's project file).
using System;
using System.Collections.Generic;
using Jigfdt.COMInterop;

namespace FrameStandIn
{
	public class PropertyBag : UCOMIPropertyBag
	{
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public void Read(string pszPropName, out object pVar, UCOMIErrorLog pErrorLog)
		{
			if (!Values.TryGetValue(pszPropName, out pVar))
				throw new ArgumentException("No property " + pszPropName);
		}

		public void Write(string pszPropName, ref object pVar)
		{
			Values[pszPropName] = pVar;
		}
	}
}
