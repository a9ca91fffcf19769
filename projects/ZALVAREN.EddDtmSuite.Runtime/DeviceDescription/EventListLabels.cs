/*
 * Stores event-list parameter labels and finds one by either of two addressing schemes: a string
 * index plus dot-separated subindices (VVO2), or an integer index plus subindex (VVO3), each
 * optionally narrowed by bus type. Every lookup scans in list order and returns the first match or
 * null. Version and VVOType are serialized as attributes beside the list.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for EventListLabels.
	/// </summary>
	public class EventListLabels
	{
		public enum VVOTypes
		{ VVO1, VVO2, VVO3 };

		private string              version = null;
		private VVOTypes			vvoType;
		[XmlArrayItem(typeof(EventListParameterLabel))]
		public EventListParameterLabelCollection		Items = null;

		public EventListLabels()
		{
			Items = new EventListParameterLabelCollection();
			// These defaults stay when the XML lacks the attributes.
			this.version = "0.0.0";
			this.vvoType = VVOTypes.VVO3;
		}

		[XmlAttribute()]
		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		[XmlAttribute()]
		public VVOTypes VVOType
		{
			get { return vvoType; }
			set { vvoType = value; }
		}

		/// <summary>
		/// Filters Items by exact VVO2 index, then looks for an exact subindex string. If none
		/// matches and checkCompleteStringOfSubIndices is false, a second pass accepts a label with
		/// the same number of dot-separated levels whose numeric levels all agree; a non-numeric
		/// level on either side matches anything.
		/// </summary>
		public EventListParameterLabel GetVVO2Item(string vvo2Index, string vvo2SubIndices, bool checkCompleteStringOfSubIndices)
		{
			// first filter index
			EventListParameterLabelCollection vvo2CollectionFiltered = Items.GetAFilteredVVO2Collection(vvo2Index);
			//search for equal subIndeces

			// first try for the exact index/subindex combination
			for (int i = 0; i < vvo2CollectionFiltered.Count; i++)
			{
				if (vvo2CollectionFiltered[i].Vvo2SubIndices == vvo2SubIndices)
				{
					// found it :)
					return (vvo2CollectionFiltered[i]);
				}
			}

			// vvo2SubIndices is an array of index of different depth, treated as string, divided by a dot.
			// eg '1.2.3' ==> index 1 , subIndex 2.3
			// 
			// if not found now we don't expect a valid subindex and we should now compare only the corresponding levels
			if (!checkCompleteStringOfSubIndices)
			{
				string[] subIndices, subIndices1;
				bool found;
				for (int i = 0; i < vvo2CollectionFiltered.Count; i++)
				{
					subIndices = vvo2CollectionFiltered[i].Vvo2SubIndices.Split(new char[] { '.' });
					subIndices1 = vvo2SubIndices.Split(new char[] { '.' });
					// Stored "1.x.3" matches the query "1.2.3": both have three levels, "1" and
					// "3" agree, and "x" is not numeric, so it is skipped. The query "1.2" fails
					// this length test. Numeric levels compare as text, so "01" and "1" differ.
					if (subIndices.Length == subIndices1.Length)
					{
						found = true;
						for (int j = 0; j < subIndices.Length; j++)
						{
							if (IsNumeric(subIndices[j]) && IsNumeric(subIndices1[j]))
								if (subIndices[j] != subIndices1[j])
									found = false;
						}

						if (found)
							return (vvo2CollectionFiltered[i]);
					}
				}
			}
			// nothing found
			return (null);
		}

		/// <summary>
		/// All three values must match exactly; unlike the overload above, there is no per-level
		/// fallback.
		/// </summary>
		public EventListParameterLabel GetVVO2Item(string vvo2Index, string vvo2SubIndices, string busType)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i].Vvo2Index == vvo2Index &&
					Items[i].Vvo2SubIndices == vvo2SubIndices &&
					Items[i].BusType == busType)
				{
					// found it :)
					return (Items[i]);
				}
			}

			return (null);
		}

		public EventListParameterLabel GetItem(int vvo3Index, int vvo3SubIndex)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i].Vvo3Index == vvo3Index && Items[i].Vvo3SubIndex == vvo3SubIndex)
				{
					// found it :)
					return (Items[i]);
				}
			}
			return (null);
		}
		public EventListParameterLabel GetItem(int vvo3Index, int vvo3SubIndex, string busType)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i].Vvo3Index == vvo3Index && Items[i].Vvo3SubIndex == vvo3SubIndex && Items[i].BusType == busType)
				{
					// found it :)
					return (Items[i]);
				}
			}
			return (null);
		}
		public EventListParameterLabel GetVVO3Item(int vvo3Index, int vvo3SubIndex)
		{ return GetItem(vvo3Index, vvo3SubIndex); }

		public EventListParameterLabel GetVVO3Item(int vvo3Index, int vvo3SubIndex, string busType)
		{ return GetItem(vvo3Index, vvo3SubIndex, busType); }

		/// <summary>
		/// A level counts as numeric when double.Parse accepts it; the caught exception is the only
		/// signal used.
		/// </summary>
		private bool IsNumeric(string InputStr)
		{
			bool B_Value = true;
			try
			{
				double D_Value = double.Parse(InputStr);
			}
			catch
			{
				B_Value = false;
			}

			return B_Value;
		}
	}
}
