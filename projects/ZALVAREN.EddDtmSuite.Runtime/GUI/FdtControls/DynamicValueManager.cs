using System;
using System.Collections;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// DynamicValueManager manages different lists of parameters.
	/// </summary>
	public class DynamicValueManager
	{
        /// <summary>
        /// This is updated if LastDynamicValues is assigned
        /// </summary>
        private DateTime lastUpdate;

        /// <summary>
		/// Stores the information from the last request
		/// </summary>
		private CommServiceResult lastDynamicValues;

		/// <summary>
		/// Id of this UI 
		/// </summary>
		private string uiId;


		private SortedList pageList;

        /// <summary>
        /// Kept from the last reply without a communication error, so a failed reply leaves the
        /// previous value in place.
        /// </summary>
        bool simulationActive = false;
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="uiId">Id of this UI</param>
		public DynamicValueManager(string uiId)
		{
			this.uiId = uiId;
			lastDynamicValues = null;
			// Pages are kept in key order, so the merged request lists parameters in page id
			// order.
			pageList = new SortedList(100);
		}

		/// <summary>
		/// Add a parameter list.
		/// </summary>
		/// <param name="pageId">The id of the page.</param>
		/// <param name="dynValueGroup">List of parameters </param>
		public bool Add(string pageId, String[] dynValueGroup)
		{
			// A null list is ignored and does not remove an existing entry for the page.
			if(dynValueGroup != null)
			{
				if(pageList.ContainsKey(pageId))
					pageList[pageId] = dynValueGroup;
				else
					pageList.Add(pageId, dynValueGroup);
			}
			// Always true.
			return true;
		}

		/// <summary>
		/// Remove a parameter list.
		/// </summary>
		/// <param name="pageId">The id of the page.</param>
		public void Remove(string pageId)
		{
			if(pageList.ContainsKey(pageId))
				pageList.Remove(pageId);
		}


		/// <summary>
		/// Return the result of the actual request.
		/// </summary>
		/// <returns>The result of the actual request.</returns>
		public CommServiceResult LastDynamicValues
		{
			get
			{
				return lastDynamicValues;
			}
			set
			{
				lastDynamicValues = value;
                // The time stamp is taken even when null is assigned.
                lastUpdate = DateTime.Now;

                if(lastDynamicValues != null)
                {
                    // A non-null result must carry CsrDynValues data, or this line throws.
                    XmlElement elem = (lastDynamicValues.SpecificData as CsrDynValues).GetDynValues();
                    if(elem.GetAttribute("commError") == "0")
                        simulationActive = elem.GetAttribute("simulation")  == "1";
                }
			}
		}
        /// <summary>
        /// Returns the date of the last update
        /// </summary>
        public DateTime LastUpdate
        {
            get
            {
                return lastUpdate;
            }
        }

		/// <summary>
		/// Create the parameter list for the actual request
		/// </summary>
		/// <returns>List with all parameters</returns>
		public string GetRequestDataXml()
		{
			// First get a list of all parameters to avoid multiple request of parameter if more
			// than one page need access to a parameter.
			ArrayList allParam = new ArrayList();
			// Parameters used by several pages are sent once, in order of first appearance.
			for(int i = 0; i < pageList.Count; i++)
			{
				string[] sList = (string[])pageList.GetByIndex(i);
				for(int j = 0; j < sList.Length; j++)
					if(!allParam.Contains(sList[j]))
						allParam.Add(sList[j]);
			}
			
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<RequestParameter/>");
			XmlElement docElem = doc.DocumentElement;

			for(int i = 0; i < allParam.Count; i++)
			{
				XmlElement elem = doc.CreateElement("Parameter");
				docElem.AppendChild(elem);
				elem.SetAttribute("name", allParam[i].ToString());
			}

			// An empty page list still yields a valid request with only the uiId attribute.
			docElem.SetAttribute("uiId", uiId);

			return doc.OuterXml;

		}

        /// <summary>
        /// Return if we are in simulation mode
        /// </summary>
        public bool SimulationActive
        {
            get
            {
                return simulationActive;
            }
        }
	}
}
